/*
 * Drives the game's social scripts end to end against a new GameServer per test and the in-memory
 * Facebook, VK and Google Play classes. SocialManager, Query and those classes keep their state in
 * statics, so the constructor resets the parts the tests depend on, and parallel runs are turned
 * off. Every call answers synchronously, so an assertion placed right after a call sees the
 * effects of that call's callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.playGenesis.VkUnityPlugin;
using Facebook;
using Newtonsoft.Json.Linq;
using SA.Common.Pattern;
using Tanks;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;
using SocialService = SocialManager.SocialService;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests : IDisposable {
    /// <summary>
    /// xUnit creates a new class instance for each test, so each test gets its own server on its
    /// own port.
    /// </summary>
    private GameServer server = new GameServer();
    private VkApi vk = VkApi.VkApiInstance;

    public GameTests() {
        server.Start();
        NetworkHelper.ServerUrl = server.url;
        PlayerPrefs.DeleteAll();
        // Disappear clears the social type, the friend list and the Google Play link flag, as
        // SavedLoginIsReadAgainAfterDisappear checks.
        SocialManager.Instance.Disappear();
        Query.instance = new Query();
        DialogScreen.text = null;
        FB.IsInitialized = true;
        FB.IsLoggedIn = false;
        FB.player = null;
        FB.users.Clear();
        FB.friends.Clear();
        vk.Logout();
        vk.users.Clear();
        vk.settings = new VkSettings();
        // InitConnectsGooglePlay is the only test that sets this back to true.
        Singleton<GooglePlayConnection>.Instance.IsInitialized = false;
    }

    public void Dispose() {
        server.Stop();
    }

    /// <summary>
    /// Registers player 100 plus the given number of friends. Ids 1 and 2 get the fixed names that
    /// the search and name tests look for, and the rest get User&lt;n&gt;. For example, 3 gives
    /// Anna Smirnova, Oleg Ivanov and User3. This relies on the constructor having cleared FB.users
    /// and FB.friends.
    /// </summary>
    private void LogInFacebook(int friends) {
        FB.player = "100";
        FB.users["100"] = "Ivan Petrov";
        for (var i = 1; i <= friends; i++) {
            FB.users[i.ToString()] = i == 1 ? "Anna Smirnova" : i == 2 ? "Oleg Ivanov" : "User" + i;
            FB.friends.Add(i.ToString());
        }
        SocialManager.socialType = SocialManager.SocialType.FB;
        SocialManager.Instance.LogIn();
    }

    [Fact]
    public void ClickPlayerPlaysItsClipOnClick() {
        var button = new GameObject("Button").AddComponent<ClickPlayer>();
        button.clip = new AudioClip { name = "click" };
        button.SendMessage("OnClick");
        Assert.Same(button.clip, AudioSource.lastPlayed);
    }

    [Fact]
    public void ClaimRewardAddsGoldOnceThenShowsError() {
        var reward = 0;
        var claims = new List<bool>();
        var goldAtClaim = new List<int>();
        var changed = 0;
        Query.instance.onMoneyChanged += delegate { changed++; };
        // Two new friends make the server owe 2 × 50 = 100. CheckReward reads that amount, and
        // both claims ask for it.
        SocialService.Instance.AddFriends(new List<string> { "fb1", "fb2" });
        SocialManager.Instance.CheckReward(delegate(int value) { reward = value; });
        for (var i = 0; i < 2; i++) {
            SocialManager.Instance.ClaimReward(reward, delegate(bool ok) {
                claims.Add(ok);
                goldAtClaim.Add(Query.instance.CurrentUser.gold);
            });
        }
        Assert.Equal(2 * GameServer.FriendReward, reward);
        Assert.Equal(new [] { true, false }, claims);
        // The first callback sees 0 gold, so the claimed gold is added only after the callback
        // returns. The second callback sees the 100 already added, because that claim fails and
        // adds nothing.
        Assert.Equal(new [] { 0, reward }, goldAtClaim);
        Assert.Equal(reward, Query.instance.CurrentUser.gold);
        Assert.Equal(1, changed);
        // The failing claim gets status 400 with the NO_REWARD key from the server, and this is
        // the text the dialog shows for it.
        Assert.Equal("There is no reward to claim", DialogScreen.text);
    }

    [Fact]
    public void FriendListFollowsAddAndDelete() {
        var called = false;
        SocialService.Instance.AddFriends(new List<string> { "fb1", "fb2" });
        // Analytics.events is never cleared between tests, so only the last event is read.
        Assert.Equal(2, Analytics.events.Last().Value["count"]);
        SocialManager.Instance.GetFriendList(delegate { called = true; });
        Assert.Equal(new [] { "fb1", "fb2" }, SocialManager.friendList.Select(f => f.socialId));
        SocialService.Instance.DeleteFriend("fb1");
        SocialManager.Instance.GetFriendList(delegate { called = true; });
        Assert.Equal("fb2", Assert.Single(SocialManager.friendList).socialId);
        // Neither callback ran with nobody logged in, yet friendList still followed the server's
        // list.
        Assert.False(called);
    }

    [Fact]
    public void FriendInviteIsCountedByServer() {
        // The count reaches the server's InviteFriends handler, which adds it to the invites
        // total.
        SocialManager.Instance.friendInvite(3);
        Assert.Equal(3, server.invites);
    }

    [Fact]
    public void ServerThatDoesNotAnswerCallsOnFail() {
        string message = null;
        // Once the listener is closed the post throws, so the message goes to the onFail handler.
        // CheckReward is also called without such a handler and only has to return.
        server.Stop();
        SocialService.Instance.CheckFriends(null, null, null, delegate(string m) { message = m; });
        SocialManager.Instance.CheckReward(delegate(int value) { });
        Assert.NotNull(message);
    }

    [Fact]
    public void FacebookLogInSucceedsOrShowsPasswordError() {
        // Set beforehand so the test can see the login hide it.
        ActionScreen.shown = true;
        LogInFacebook(0);
        Assert.True(SocialManager.inited);
        Assert.False(ActionScreen.shown);
        SocialManager.inited = false;
        FB.IsLoggedIn = false;
        // With no FB player, Login reports the player as not logged in, which must give the error
        // dialog.
        FB.player = null;
        SocialManager.Instance.LogIn();
        Assert.False(SocialManager.inited);
        Assert.Equal("FACEBOOK", DialogScreen.title);
        Assert.Equal("Wrong login or password", DialogScreen.text);
    }

    [Fact]
    public void InitFacebookWithoutSdkStaysNotInited() {
        FB.IsInitialized = false;
        SocialManager.Instance.Init(SocialManager.SocialType.FB);
        Assert.False(SocialManager.inited);
    }

    [Fact]
    public void SocialFriendsAreCappedAndFoundByNameOrSurname() {
        // FB returns only as many friends as the limit in the Graph query, so five more than
        // MAX_USERS shows the cap.
        LogInFacebook(SocialManager.MAX_USERS + 5);
        SocialManager.Instance.GetSocialFriends(null, delegate { Assert.Fail("Graph refused the query"); });
        Assert.Equal(SocialManager.MAX_USERS, SocialManager.socialFriendList.Count);
        // The upper-case part of a surname and a lower-case first name each match exactly one
        // friend.
        Assert.Equal("1", Assert.Single(SocialManager.Instance.FindFriends("SMIRN")).id);
        Assert.Equal("2", Assert.Single(SocialManager.Instance.FindFriends("oleg")).id);
    }

    [Fact]
    public void FacebookFriendListGetsPicturesAndNamesBeforeCallback() {
        var ready = new List<bool>();
        LogInFacebook(2);
        SocialManager.Instance.GetFriendList();
        // This callback runs while the server holds no friends and records false, which keeps the
        // two results in order.
        SocialManager.Instance.GetFriendList(delegate { ready.Add(false); });
        SocialService.Instance.AddFriends(new List<string> { "fb1" });
        server.friends.Add(JObject.FromObject(new Friend { socialId = "fb2", name = "Known", activity = 3 }));
        SocialManager.Instance.GetFriendList(delegate {
            ready.Add(SocialManager.friendList.All(f => f.pic == Util.GetPictureURLById(f.socialId.Substring(2))));
        });
        Assert.Equal(new [] { false, true }, ready);
        // fb1, which the server holds without a name, gets its Graph name. fb2 keeps the name the
        // server sent.
        Assert.Equal(new [] { "Anna Smirnova", "Known" }, SocialManager.friendList.Select(f => f.name));
    }

    [Fact]
    public void AppRequestAddsPickedFriendsUpToMaxAndNoneWhenCancelled() {
        LogInFacebook(0);
        SocialManager.Instance.GetFriendList(delegate { });
        // A null pick cancels the request dialog, so no friends may reach the server.
        FB.picked = null;
        SocialManager.Instance.FBCallAppRequest();
        Assert.Empty(server.friends);
        FB.picked = Enumerable.Range(1, 25).Select(i => i.ToString()).ToArray();
        SocialManager.Instance.FBCallAppRequest();
        // Only the first 20 of the 25 picked ids are added, each with the fb prefix.
        Assert.Equal(FB.picked.Take(20).Select(id => "fb" + id), server.friends.Select(f => (string)f["socialId"]));
    }

    [Fact]
    public void SavedLoginIsReadAgainAfterDisappear() {
        SocialManager.friendList = new List<Friend>();
        Heap.GPNeedLink = false;
        // A saved vk login must choose VK again after Disappear has cleared the type.
        PlayerPrefs.SetString("PlayerLogin", "vk7");
        SocialManager.Instance.Disappear();
        Assert.Equal(SocialManager.SocialType.None, SocialManager.socialType);
        Assert.Null(SocialManager.friendList);
        Assert.True(Heap.GPNeedLink);
        Assert.Equal(SocialManager.SocialType.VK, SocialManager.Instance.GetSocialType());
        Assert.True(SocialManager.inited);
        // An empty login or an unknown prefix gives None.
        Assert.Equal(SocialManager.SocialType.None, SocialManager.GetSocialTypeByLoginPrefix(string.Empty));
        Assert.Equal(SocialManager.SocialType.None, SocialManager.GetSocialTypeByLoginPrefix("xx1"));
    }

    [Fact]
    public void VkLoginSetsIdAndLogOutRevokes() {
        var raised = false;
        Action handler = delegate { raised = true; };
        vk.player = new VKUser { id = 7, first_name = "Ivan" };
        SocialManager.onVkLoggedIn += handler;
        SocialManager.Instance.Init(SocialManager.SocialType.VK);
        SocialManager.Instance.LogIn();
        // The event is static, so the handler is removed before the asserts to keep it from
        // reaching later tests.
        SocialManager.onVkLoggedIn -= handler;
        Assert.Equal("7", SocialManager.Instance.MyVKid);
        Assert.True(raised);
        // Logging out must also set forceOAuth and revoke for the next VK login.
        SocialManager.Instance.VKLogOut();
        Assert.False(vk.IsUserLoggedIn);
        Assert.True(vk.settings.forceOAuth && vk.settings.revoke);
    }

    [Fact]
    public void VkAndOkFriendListsComplete() {
        var done = 0;
        vk.users.Add(new VKUser { id = 7, first_name = "Ivan", last_name = "Petrov", photo_100 = "p7" });
        vk.users.Add(new VKUser { id = 8, first_name = "Anna", photo_100 = "p8" });
        // The VK class refuses users.get until someone is logged in.
        vk.Login();
        SocialService.Instance.AddFriends(new List<string> { "vk7" });
        server.friends.Add(JObject.FromObject(new Friend { socialId = "vk8", name = "Known", activity = 3 }));
        SocialManager.Instance.Init(SocialManager.SocialType.VK);
        SocialManager.Instance.GetFriendList(delegate { done++; });
        // vk7 has no name on the server and gets first and last name from VK. vk8 keeps the
        // server's name, and both get VK's photo_100.
        Assert.Equal(new [] { "Ivan Petrov", "Known" }, SocialManager.friendList.Select(f => f.name));
        Assert.Equal(new [] { "p7", "p8" }, SocialManager.friendList.Select(f => f.pic));
        SocialManager.socialType = SocialManager.SocialType.OK;
        // With the type switched to OK the callback must still run, which makes the count two.
        SocialManager.Instance.GetFriendList(delegate { done++; });
        Assert.Equal(2, done);
    }

    [Fact]
    public void InitConnectsGooglePlay() {
        Singleton<GooglePlayConnection>.Instance.IsInitialized = true;
        Singleton<GooglePlayConnection>.Instance.devicePlayer = new GooglePlayer { playerId = "g1" };
        SocialManager.Instance.Init(SocialManager.SocialType.None);
        Assert.Equal(GPConnectionState.STATE_CONNECTED, GooglePlayConnection.State);
    }

    [Fact]
    public void CheckGPLinkLinksOrStoresAutoLinkOrShowsError() {
        Singleton<GooglePlayManager>.Instance.player = new GooglePlayer { playerId = "g1" };
        // Passing true only stores the Google Play id under AutoLink. It does not link the
        // account.
        SocialManager.Instance.CheckGPLink(true);
        Assert.Equal("g1", PlayerPrefs.GetString("AutoLink"));
        Assert.False(SocialManager.isGPCLinked());
        SocialManager.Instance.CheckGPLink();
        // The plain call posts AccountLinked, the server records the id, and the saved link now
        // counts as linked.
        Assert.True(SocialManager.isGPCLinked());
        Assert.Equal("g1", Assert.Single(server.links));
        PlayerPrefs.DeleteAll();
        // Undoes the successful link so the call with no signed-in player reaches the error
        // dialog.
        Heap.GPNeedLink = true;
        Singleton<GooglePlayManager>.Instance.player = null;
        SocialManager.Instance.CheckGPLink();
        Assert.Equal("Google Play", DialogScreen.title);
        Assert.Equal("Wrong login or password", DialogScreen.text);
    }
}
