/*
 * Connects the game's accounts to social networks and Google Play, and keeps the player's friend
 * list. The saved "PlayerLogin" prefix picks the network through the static socialType, which both
 * this manager and the nested SocialService read. SocialService sends the friend and reward calls
 * to the game server through NetworkHelper. Its friend list reply is then filled in with names and
 * pictures from Facebook or VK before the caller's callback runs. The Facebook invite flow needs
 * both inited and friendInited. Its reply sends the chosen ids back to the server as new friends.
 * All of this state is static, and Disappear resets it.
 */
using UnityEngine;
using System;
using Facebook;
using System.Linq;
using System.Collections.Generic;
using Tanks;
using com.playGenesis.VkUnityPlugin;
using SA.Common.Pattern;

public class SocialManager : ScriptableObject {
    /// <summary>
    /// Wraps the game server's friend and reward requests. Each method runs onComplete first and
    /// then onGet, and passes onError and onFail straight to NetworkHelper.
    /// </summary>
    public class SocialService : AbstractService {
        /// <summary>
        /// Created lazily on the first Instance access and kept for the life of the program.
        /// </summary>
        private static SocialService instance;
        
        protected SocialService() {
        }
        
        public static SocialService Instance {
            get { return instance ?? (instance = new SocialService()); }
        }
        
        /// <summary>
        /// Passes the server's raw string reply to onGet. CheckReward parses that string as an
        /// integer.
        /// </summary>
        public void CheckFriends(Action onComplete = null, Action<string> onGet = null, Action<RequestResult> onError = null, Action<string> onFail = null) {
            NetworkHelper.SendReceiveData("CheckFriends", JsonHelper.EmptyParameters,
            delegate(string receivedData, string serverTime) {
                if (onComplete != null) {
                    onComplete();
                }
                // A null reply still runs onComplete but skips onGet.
                if (receivedData != null) {
                    if (onGet != null) {
                        onGet(receivedData);
                    }
                }
                
                Debug.Log(receivedData);
            }, onError, onFail);
        }
        
        /// <summary>
        /// The reply's ErrorKey is logged and passed to onGet. ClaimReward treats the key "OK" as
        /// success.
        /// </summary>
        public void ClaimGoldReward(Action onComplete = null, Action<RequestResult> onGet = null, Action<RequestResult> onError = null, Action<string> onFail = null) {
            NetworkHelper.SendReceiveData("ClaimReward", JsonHelper.EmptyParameters, delegate(RequestResult receivedData, string serverTime) {
                if (onComplete != null) {
                    onComplete();
                }
                if (receivedData != null) {
                    if (onGet != null) {
                        onGet(receivedData);
                    }
                    Debug.Log(receivedData.ErrorKey);
                }
            }, onError, onFail);
        }
        
        public void AddFriends(List<string> friends, Action onComplete = null, Action<RequestResult> onGet = null, Action<RequestResult> onError = null, Action<string> onFail = null) {
            var parameters = new Dictionary<string, object>();
            // The current user's id is sent as a string under "id", and the invited ids are sent
            // as an array under "sl".
            parameters.Add("id", string.Empty + Query.instance.CurrentUser.id);
            parameters.Add("sl", friends.ToArray());
            NetworkHelper.SendReceiveData("AddFriends", JsonHelper.ToJson(parameters), delegate(RequestResult receivedData, string serverTime) {
                // The analytics event counts every id that was sent, and it fires even when the
                // reply is null.
                AnaliticsManager.FriendInvite(friends.Count());
                if (onComplete != null) {
                    onComplete();
                }

                if (receivedData != null) {
                    if (onGet != null) {
                        onGet(receivedData);
                    }
                    Debug.Log(receivedData.ErrorKey);
                }
            }, onError, onFail);
        }
        
        public void DeleteFriend(string friendId, Action onComplete = null, Action<RequestResult> onGet = null, Action<RequestResult> onError = null, Action<string> onFail = null) {
            var parameters = new Dictionary<string, string>();
            // The friend's id goes under the single key "s".
            parameters.Add("s", friendId);
            NetworkHelper.SendReceiveData("DeleteFriend", JsonHelper.ToJson(parameters), delegate(RequestResult receivedData, string serverTime) {
                if (onComplete != null) {
                    onComplete();
                }

                if (receivedData != null) {
                    if (onGet != null) {
                        onGet(receivedData);
                    }
                }
            }, onError, onFail);
        }
        
        public void GetFriendList(Action onGet = null, Action<RequestResult> onError = null, Action<string> onFail = null) {
            // The list is emptied before the request is sent, so until the reply arrives readers
            // see an empty list, never null.
            friendList = new List<Friend>();
            // A missing callback becomes an empty delegate, so the network handlers can call it
            // without a null check.
            onGet = onGet ?? delegate {};
            NetworkHelper.SendReceiveData("GetFriendList", JsonHelper.EmptyParameters, delegate(Friend[] receivedData, string serverTime) {
                // The reply replaces the whole list, and friendInited then allows FBCallAppRequest
                // to run.
                friendList = new List<Friend>(receivedData);
                friendInited = true;
                // onGet, empty when none is given, is left to the per-network processing. None, GP
                // and GC never call it here.
                if (socialType == SocialType.FB) {
                    ProcessFBFriends(onGet);
                }

                if (socialType == SocialType.VK) {
                    ProcessVKFriends(onGet);
                }
                
                if (socialType == SocialType.OK) {
                    ProcessOKFriends(onGet);
                }
            }, onError, onFail);
        }
        
        /// <summary>
        /// Counts down from the friend count and runs callback when the count reaches zero. Friends
        /// with negative activity only count down once their name arrives from Facebook. For
        /// example, with three friends of which one is negative, the two others leave the count at
        /// 1, and the name reply brings it to 0.
        /// </summary>
        private void ProcessFBFriends(Action callback) {
            var initLeft = friendList.Count;
            // An empty list runs callback at once, because the loop would never reach zero.
            if (initLeft == 0) {
                callback();
            }
            foreach (var friend in friendList) {
                // The picture URL is built from the social id with "fb" removed.
                friend.pic = Tanks.Util.GetPictureURLById(friend.socialId.Replace("fb", string.Empty));
                if (friend.activity < 0) {
                    GetNameById(friend.socialId.Replace("fb", string.Empty), delegate(string result) {
                        friend.name = result;
                        initLeft--;
                        if (initLeft == 0) {
                            callback();
                        }
                    });
                    continue;
                }
                
                // Friends whose activity is zero or above keep their server name and count down at
                // once.
                initLeft--;
                if (initLeft == 0) {
                    callback();
                }
            }
        }
        
        /// <summary>
        /// Asks VK for all friends in one users.get call. For ids "vk1" and "vk2" the request
        /// becomes users.get?user_ids=1,2&amp;fields=photo_100.
        /// </summary>
        private void ProcessVKFriends(Action callback) {
            // With no friends to look up, no VK request is made and callback runs at once.
            if (friendList == null || friendList.Count == 0) {
                callback();
                return;
            }
            
            List<string> vkids = new List<string>();
            foreach (Friend friend in friendList) {
                vkids.Add(friend.socialId.Replace("vk", string.Empty));
            }

            // Sets each friend's picture, and the name of a friend with negative activity, then
            // completes, after an error reply too.
            VkApi.VkApiInstance.Call(new VKRequest {
                url = "users.get?user_ids=" + string.Join(",", vkids) + "&fields=photo_100",
                CallBackFunction = delegate(VKRequest r) {
                    if (r.error != null) {
                        Debug.Log(r.error.error_msg);
                    } else {
                        var dict = MiniJSON.Json.Deserialize(r.response) as Dictionary<string, object>;
                        foreach (var u in (List<object>)dict["response"]) {
                            var user = VKUser.Deserialize(u);
                            // Each user in the reply is matched to a friend by comparing its
                            // numeric id with the social id stripped of "vk".
                            var friend = friendList.Find(f => f.socialId.Replace("vk", string.Empty) == user.id.ToString());
                            friend.pic = user.photo_100;
                            if (friend.activity < 0) {
                                friend.name = user.first_name + " " + user.last_name;
                            }
                        }
                    }
                    // Runs after both the error and the success branch, so the caller's callback
                    // runs once for each reply.
                    callback();
                }
            });
        }
        
        /// <summary>
        /// Calls callback at once and leaves the OK friends unchanged.
        /// </summary>
        private void ProcessOKFriends(Action callback) {
            callback();
        }
    }
    
    public enum SocialType {
        None,
        FB,
        VK,
        OK,
        GP,
        GC
    }
    
    /// <summary>
    /// Limits the number of friends asked for in the Graph query of GetFriendsFB.
    /// </summary>
    public const int MAX_USERS = 20;
    
    // facebook
    private static string FriendSelectorTitle = string.Empty;
    /// <summary>
    /// The settings below feed CallAppRequestAsFriendSelector, which builds the Facebook request
    /// dialog from them.
    /// </summary>
    private static string FriendSelectorMessage = "Iron 5";
    private static string[] FriendFilterTypes = new [] {"app_non_users"};
    private static int FriendFilterSelection = 0;
    private static List<string> FriendFilterGroupNames = new List<string>();
    private static List<string> FriendFilterGroupIDs = new List<string>();
    private static int NumFriendFilterGroups = 0;
    private static string FriendSelectorData = "{}";
    /// <summary>
    /// Parsed as an integer in two places: as the dialog's recipient limit and as the cap on ids
    /// sent to AddFriends.
    /// </summary>
    public static string FriendSelectorMax = "20";
    private static string FriendSelectorExcludeIds = string.Empty;
    
    public class ReportStats {
        public string version;
        public double time;
        public OkStats[] stats;
    }
    public class OkStats {
        public string id;
        public double time;
        public string type;
        public string[] data;
    }
    
    /// <summary>
    /// Shared by this manager and SocialService. It is set by the constructor or by Init, and
    /// Disappear resets it.
    /// </summary>
    public static SocialType socialType = SocialType.None;
    public static string groupId = "105807287";
    private string cachedOKUid = string.Empty;
    
    /// <summary>
    /// Starts as an empty delegate, so raising it with no subscribers is harmless.
    /// </summary>
    public static event Action onVkLoggedIn = delegate {};
    public static bool inited = false;
    private static bool tracked = false;
    /// <summary>
    /// Set only when the server's friend list reply arrives.
    /// </summary>
    public static bool friendInited = false;
    
    public int friendCount;
    public static List<Friend> friendList = null;
    /// <summary>
    /// Filled by GetSocialFriends, for Facebook only, and searched by FindFriends.
    /// </summary>
    public static List<SocialFriend> socialFriendList = null;
    private static SocialManager instance;
    public string MyVKid { get; set; }
    
    /// <summary>
    /// Reads the saved login and calls Init for a "vk", "fb" or "ok" prefix. Any other prefix, or
    /// no saved login, leaves socialType as None and Init is not called.
    /// </summary>
    protected SocialManager () {
        if (PlayerPrefs.HasKey("PlayerLogin")) {
            var login = PlayerPrefs.GetString("PlayerLogin");
            if (login.StartsWith("vk")) {
                socialType = SocialType.VK;
            } else if (login.StartsWith("fb")) {
                socialType = SocialType.FB;
            } else if (login.StartsWith("ok")) {
                socialType = SocialType.OK;
            } else return;

            Init(socialType);
        }
    }
    
    public com.playGenesis.VkUnityPlugin.VkApi vkapi;
    public VkSettings sets;
    
    /// <summary>
    /// Created lazily. After Disappear sets the instance to null, the next access builds a new
    /// manager and runs the constructor again.
    /// </summary>
    public static SocialManager Instance {
        get { return instance ?? (instance = new SocialManager());}
    }
    
    /// <summary>
    /// Clears all static state and the instance, so the next Instance access builds a new manager
    /// and reads the saved login again. Google Play is also flagged for relinking, and this
    /// manager's connection handler is removed.
    /// </summary>
    public void Disappear() {
        SocialManager.socialType = SocialType.None;
        SocialManager.inited = false;
        SocialManager.friendInited = false;
        SocialManager.friendList = null;
        SocialManager.socialFriendList = null;
        Tanks.Heap.GPNeedLink = true;
        GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;
        SocialManager.instance = null;

    }
    
    /// <summary>
    /// playerLogin, when given, overrides the saved login. An empty or unknown prefix gives None,
    /// and GP or GC are never returned.
    /// </summary>
    public static SocialType GetSocialTypeByLoginPrefix(string playerLogin = null) {
        // An explicitly passed empty string is used as given and does not fall back to the saved
        // login.
        var login = playerLogin ?? PlayerPrefs.GetString("PlayerLogin", string.Empty);
        if (login.StartsWith("vk")) {
            return SocialType.VK;
        } else if (login.StartsWith("fb")) {
            return SocialType.FB;
        } else if (login.StartsWith("ok")) {
            return SocialType.OK;
        }
        
        return SocialType.None;
    }
    
    /// <summary>
    /// OK, and any type other than FB or VK, always reports false. The VK case reads vkapi, which
    /// is only set by Init with VK.
    /// </summary>
    public bool IsLoggedIn() {
        switch (socialType) {
            case SocialType.FB: {
                    return FB.IsLoggedIn;
                }
            case SocialType.OK: {
                    return false;
                }
            case SocialType.VK: {
                    return vkapi.IsUserLoggedIn;
                }
            default: {
                    return false;
                }
                
        }
    }
    
    public void LogIn() {
        // Returns before any network is contacted when the player is already logged in.
        if (IsLoggedIn()) {
            return;
        }
        
        switch (socialType) {
            case SocialType.FB: {
                    FB.Login("email,user_friends,public_profile", FacebookLoginResult);
                    break;
                }
            case SocialType.OK: {
                    // The OK login is started with a callback that ignores its result.
                    OKLogin((success) => { });
                    break;
                }
            case SocialType.VK: {
                    VKLogin();
                    break;
                }
        }
    }
    
    /// <summary>
    /// Sets socialType and inited for the requested network and runs onInit. GP or GC match no
    /// branch, so inited becomes true while socialType keeps its current value.
    /// </summary>
    public void Init(SocialType st, Action onInit = null) {
        Debug.Log("SM init!");
        // This Google Play part runs on every call, before the inited check. The handler is
        // removed first so that it is added only once.
        GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;
        GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;
        if (Singleton<GooglePlayConnection>.Instance.IsInitialized && GooglePlayConnection.State != GPConnectionState.STATE_CONNECTED) {
            Singleton<GooglePlayConnection>.Instance.Connect();
        }

        // Once inited is true, later calls only repeat the Google Play part above.
        if (inited) {
            return;
        }
        
        if (st == SocialType.FB) {
            socialType = SocialType.FB;
            // socialType stays FB even when this returns, but inited stays false, so a later call
            // tries again.
            if (!FB.IsInitialized) {
                Debug.LogError("FB not initialized");
                return;
            }
            
            if (onInit != null) {
                onInit();
            }
        } else if (st == SocialType.VK) {
            socialType = SocialType.VK;
            // The VK plugin instance and its settings are cached for IsLoggedIn and VKLogOut.
            vkapi = VkApi.VkApiInstance;
            sets = vkapi.settings;
            if (onInit != null) {
                onInit();
            }
        } else if (st == SocialType.OK) {
            socialType = SocialType.OK;
            if (onInit != null) {
                onInit();
            }
        } else if (st == SocialType.None) {
            // None returns without setting inited.
            return;
        }
        
        inited = true;
    }

    private void ActionConnectionResultReceived(GooglePlayConnectionResult result) {
        if (result.IsSuccess) {
            // The handler removes itself only when no "PlayerTWID" is saved. Otherwise it stays
            // subscribed and handles later results too.
            if (string.IsNullOrEmpty(PlayerPrefs.GetString("PlayerTWID", string.Empty))) {
                GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;
                Debug.Log("GP Connected!");
            }
        } else {
            Debug.Log("Connection failed with code: " + result.code);
        }
    }
    
    /// <summary>
    /// Links the Game Center player id only when no "PlayerTWID" is saved.
    /// </summary>
    private void GCLink() {
        if (string.IsNullOrEmpty(PlayerPrefs.GetString("PlayerTWID", string.Empty))) {
            Query.instance.AccountLinked(2, GameCenterManager.Player.Id, string.Empty, false, false);
        }
    }
    
    private void GameCenterLoginFail()
    {
        ErrGameCenter();
    }

    private void ErrGameCenter()
    {
        DialogScreen.ShowInfo(Localization.Get("ERRPWD"), "GAMECENTER", "Ok", null, null);
    }
    
    public void VKLogin() {
        if (VkApi.VkApiInstance.IsUserLoggedIn) {
            onLoggedIn();
        } else {
            // Subscribing before Login makes sure the login event reaches onLoggedIn.
            VkApi.VkApiInstance.LoggedIn += onLoggedIn;
            VkApi.VkApiInstance.Login();
        }
    }
    
    /// <summary>
    /// Unsubscribes itself, then requests the logged-in VK user's profile, which OnGotUserInfo
    /// handles.
    /// </summary>
    public void onLoggedIn()
    {
        try {
            // Removing the handler keeps a later login from firing it twice. Errors from the
            // removal are ignored.
            VkApi.VkApiInstance.LoggedIn -= onLoggedIn;
        } catch {
        }

        VKRequest newRequest = new VKRequest {
                url = "users.get",
                CallBackFunction = OnGotUserInfo
        };

        VkApi.VkApiInstance.Call(newRequest);
    }

    /// <summary>
    /// Uses vkapi and sets, which are only set after Init with VK. The flags on the settings are
    /// set after Logout has been called.
    /// </summary>
    public void VKLogOut() {
        vkapi.Logout();
        sets.forceOAuth = true;
        sets.revoke = true;
    }

    /// <summary>
    /// Errors are only logged, and the fail callback is not passed on.
    /// </summary>
    public void GetFriendList(Action callback = null)
    {
        SocialService.Instance.GetFriendList(callback, delegate(RequestResult err) {
            Debug.Log(err.ErrorKey);
        });
    }

    /// <summary>
    /// Only the Facebook branch fills socialFriendList and calls onSuccess. Facebook errors go to
    /// onError through APICallback.
    /// </summary>
    public void GetSocialFriends(Action onSuccess, Action onError) {
        if (socialType == SocialType.FB) {
            GetFriendsFB(delegate(List<object> friends) {
                // The list is replaced on each successful reply, not appended to.
                socialFriendList = new List<SocialFriend>();
                foreach (object friend in friends) {
                    SocialFriend sf = new SocialFriend(friend);                  
                    socialFriendList.Add(sf);
                }
                
                if (onSuccess != null) {
                    onSuccess();
                }
            }, onError);
        }
        
        if (socialType == SocialType.VK) {
        }
        
        if (socialType == SocialType.OK) {
        }
    }

    private void GetOKFriends(Action onSuccess) {
    }
    
    /// <summary>
    /// A non-null server reply is parsed with int.Parse, which throws if the text is not an
    /// integer. A null reply calls nothing.
    /// </summary>
    public void CheckReward(Action<int> onGet) {
        SocialService.Instance.CheckFriends(null, delegate(string str) {
            int value = int.Parse(str);
            onGet(value);
        }, delegate(RequestResult error) {
            DialogScreen.ShowInfo(Localization.Get(error.ErrorKey));
        });
    }
    
    public void ClaimReward(int reward, Action<bool> onGet) {
        SocialService.Instance.ClaimGoldReward(null, delegate(RequestResult res) {
            // Any ErrorKey other than "OK" in a reply calls neither onGet nor a dialog.
            if (res.ErrorKey == "OK") {
                if (onGet != null) {
                    onGet(true);
                }
                // The gold is added to the local user only after onGet has run, and MoneyChanged
                // then tells listeners of the new total.
                Query.instance.CurrentUser.AddGoldWithoutLimits(reward);
                Query.instance.MoneyChanged();
            }
        }, delegate(RequestResult error) {
            // Request errors report false and show the localized error text.
            if (onGet != null) {
                onGet(false);
            }
            DialogScreen.ShowInfo(Localization.Get(error.ErrorKey));
        });
    }
    
    // facebook methods
    private void FacebookLoginResult(FBResult result) {
        ActionScreen.Hide();
        // Login counts as a success only with no error text and a non-empty user id, and only
        // success sets inited.
        if (string.IsNullOrEmpty(result.Error) && FB.UserId != string.Empty) {
            // facebook login success!
            inited = true;
        } else {
            // An empty user id shows the localized password error. Otherwise Facebook's own error
            // text is shown.
            if (FB.UserId == string.Empty) {
                DialogScreen.ShowInfo(Localization.Get("ERRPWD"), "FACEBOOK", "Ok", null, delegate {});
            } else {
                DialogScreen.ShowInfo(result.Error, "FACEBOOK", "Ok", null, delegate {});
            }
        }
    }

    /// <summary>
    /// Opens Facebook's request dialog with the static selector settings. The reply goes to
    /// appRequestCallback, and callback runs after it.
    /// </summary>
    private void CallAppRequestAsFriendSelector(Action callback = null)
    {
        // With 20 or more friends already in the list, no dialog is opened and callback never
        // runs.
        if (friendList.Count > 19) {
            return;
        }
        // Stays null when FriendSelectorMax is empty or does not parse. A parse failure is only
        // logged.
        var maxRecipients = default(int?);
        if (FriendSelectorMax != string.Empty) {
            try {
                maxRecipients = int.Parse(FriendSelectorMax);
            } catch (Exception ex) {
                Debug.Log(ex.Message);
            }
        }
        
        // For example, "1,2" becomes the array {"1","2"}, while an empty string sends null.
        var excludeIds = FriendSelectorExcludeIds == string.Empty ? null : FriendSelectorExcludeIds.Split(',');
        
        var filters = new List<object>();
        // A type filter is added only for a selection above zero. With the default selection of 0
        // no type filter is added.
        if (FriendFilterSelection > 0) {
            filters.Add(FriendFilterTypes[FriendFilterSelection]);
        }
        // Each group adds a named filter group whose ids come from splitting its comma-separated
        // id string.
        if (NumFriendFilterGroups > 0) {
            for (int group = 0; group < NumFriendFilterGroups; ++group) {
                filters.Add(new FBAppRequestsFilterGroup(FriendFilterGroupNames[group], FriendFilterGroupIDs[group].Split(',').ToList()));
            }
        }
        
        // An empty filter list is sent as null.
        FB.AppRequest(
                FriendSelectorMessage,
                null,
                filters.Count > 0 ? filters : null,
                excludeIds,
                maxRecipients,
                FriendSelectorData,
                FriendSelectorTitle,
                delegate (FBResult result) 
                {
                    appRequestCallback(result);
                    if (callback != null) {
                        callback ();
                    }
                }
            );
    }
    
    /// <summary>
    /// Requires a completed init and a received friend list. Otherwise nothing happens and callback
    /// never runs.
    /// </summary>
    public void FBCallAppRequest(Action callback = null) {
		if (inited && friendInited) {
	        CallAppRequestAsFriendSelector(callback);
		}
    }
    
    /// <summary>
    /// Reads Facebook's request reply and sends the chosen recipients to the server as friends.
    /// </summary>
    private void appRequestCallback(FBResult result) {
        if (result != null) {
            // The reply text is parsed into a dictionary of its top-level keys.
            var responseObject = JsonHelper.JsonTo<Dictionary<string, object>>(result.Text);
            object cancelledFlag = 0;
            
            // A reply that has a "cancelled" key adds no friends.
            if (!responseObject.TryGetValue("cancelled", out cancelledFlag)) {
                object friends;
                // The "request" key marks a sent request. The "to" key holds the recipient ids.
                if (responseObject.TryGetValue("request", out cancelledFlag)) {
                    Debug.Log("Request Sent");
                    if (responseObject.TryGetValue("to", out friends)) {
                        // Throws if FriendSelectorMax does not parse, unlike the guarded parse in
                        // CallAppRequestAsFriendSelector.
                        int max = int.Parse(FriendSelectorMax);
                        var idList = new List<string>();
                        foreach (var id in (System.Collections.IEnumerable)friends) {
                            // Ids past the limit are skipped. For example, with a limit of 20 and
                            // 25 recipients, only the first 20 ids are added.
                            if (max < 1) {
                                continue;
                            }
                            idList.Add("fb" + id);
                            max--;
                        }
                        
                        // Each id is prefixed with "fb" to match the social ids the server stores.
                        SocialService.Instance.AddFriends(idList);
                    }
                }
            }
        }
    }

    private void GetFriendsFB(Action<List<object>> onGet, Action onError) {
        // Request player info and profile picture
        string query = "/v2.5/me?fields=id,name,friends.limit("+MAX_USERS.ToString()+").fields(name,id,picture.width(128).height(128))";
                
        // The query asks for the player's id and name plus at most MAX_USERS friends, each with a
        // name, an id and a 128x128 picture.
        FB.API(query, HttpMethod.GET, delegate(FBResult result) {
            APICallback(result, onGet, onError);
        });
    }
    
    public static void GetNameById(string facebookID, Action<string> onGet) {
        // When inited is false no request is made and onGet is never called. ProcessFBFriends
        // would then never reach zero.
        if (inited) {
            FB.API("/" + facebookID, HttpMethod.GET, delegate(FBResult result) {
                NameAPICallback(result, onGet);
            });
        }
    }
    
    /// <summary>
    /// Passes only the "name" field of the profile reply to onGet.
    /// </summary>
    private static void NameAPICallback(FBResult result, Action<string> onGet) {
        var data = Tanks.Util.DeserializeJSONProfile(result.Text);
        onGet(data["name"]);
    }

    /// <summary>
    /// An error is logged and goes to onError, and onGet is not called. Otherwise the friend
    /// entries from the reply go to onGet.
    /// </summary>
    private void APICallback(FBResult result, Action<List<object>> onGet, Action onError) {
        if (result.Error != null) {
            Debug.Log(result.Error);
            onError();
            return;
        }
        
        onGet(Tanks.Util.DeserializeJSONFriends(result.Text));
    }
    
    /// <summary>
    /// Matches case-insensitively on a substring of the first name or, when one is present, the
    /// surname. For example, "an" matches "Ann". Requires socialFriendList to be filled first.
    /// </summary>
    public List<SocialFriend> FindFriends(string name) {
        return socialFriendList.FindAll(a => a.name.ToLower().Contains(name.ToLower()) || (a.surname != null && a.surname.ToLower().Contains(name.ToLower())));
    }

    public void OnGotUserInfo(VKRequest r)
    {
        if (r.error != null) {
            Debug.Log(r.error.error_msg);
        } else {
            var dict = MiniJSON.Json.Deserialize(r.response) as Dictionary<string, object>;
            var response = (List<object>)dict["response"];
            // Only the first user in the reply is read. For users.get with no ids, that user is
            // the logged-in player.
            var user = VKUser.Deserialize(response[0]);
            MyVKid = user.id.ToString();
            Debug.Log("user id is " + user.id);
            Debug.Log("user name is " + user.first_name);
            Debug.Log("user last name is " + user.last_name);
            // The event is raised only after MyVKid is set. A VK error reply logs the message and
            // does not raise it.
            SocialManager.onVkLoggedIn();
        }
    }
    
    public void OKLogin(Action<bool> success) {
    }
    
    public string GetMyOKid() {
        return cachedOKUid;
    }
    
    public void GetOKAppUsers(Action<string[]> callback) {
    }
    
    public void OKSendWebInvite(string uid, string inviteMessage, Action<int> result) {
    }
    
    public void OKSendInvite(string uid, string inviteMessage, Action<int> result) {
    }
    
    public class OkNote {
        public string uid;
        public string image;
        public string message;
        public string payload;
    }

    public static void OkInit(Action<bool> result) {
    }
    public static void IsUserFromOk(Action<bool> result) {
    }
    
    public void OkReportPayment(string receipt, string amount, string currency, Action<bool> result) {
    }
    
    public SocialType GetSocialType() {
        return socialType;
    }
    
    /// <summary>
    /// Finds the Google Play player id only when no "PlayerTWID" is saved, GPNeedLink is set, the
    /// manager is active and Play Services are available. Otherwise id stays empty and nothing is
    /// linked.
    /// </summary>
    public void CheckGPLink(bool autolink = false) {
        var id = string.Empty;
        if (string.IsNullOrEmpty(PlayerPrefs.GetString("PlayerTWID", string.Empty)) && Heap.GPNeedLink) {
            if (Singleton<GooglePlayManager>.HasInstance && Singleton<GooglePlayManager>.Instance.isActiveAndEnabled) {
                Debug.Log("GooglePlay initiated");
                if (Singleton<GooglePlayManager>.Instance.GetPlayServicesStatus() == GP_PlayServicesStatus.SERVICE_AVAILABLE) {
                    // A missing player shows the password error dialog and returns without
                    // linking.
                    if (Singleton<GooglePlayManager>.Instance.player == null) {
                        Debug.Log("Player is null");
                        DialogScreen.ShowInfo(Localization.Get("ERRPWD"), "Google Play", "Ok", null, null);
                        return;
                    }

                    id = Singleton<GooglePlayManager>.Instance.player.playerId;
                } else {
                    Debug.Log("PlayServicesStatus = " + Singleton<GooglePlayManager>.Instance.GetPlayServicesStatus());
                }
            }
        }

        if (string.IsNullOrEmpty(id)) {
            return;
        }

        // Without autolink the account is linked at once, and the false value is passed on to
        // AccountLinked.
        if (!autolink) {
            Query.instance.AccountLinked(2, id, string.Empty, false, autolink);
        } else {
            // With autolink the id is only saved under "AutoLink" and no link request is sent.
            PlayerPrefs.SetString("AutoLink", id);
        }
    }

    /// <summary>
    /// Reports whether a "PlayerTWID" value is saved.
    /// </summary>
    public static bool isGPCLinked() {
        return !string.IsNullOrEmpty(PlayerPrefs.GetString("PlayerTWID", string.Empty));
    }
    public void friendInvite(int count) {
        var parameters = new Dictionary<string, string>();
        // The count is sent as a string under "j". The reply is ignored, and no error handler is
        // given.
        parameters.Add("j", string.Empty + count);
        NetworkHelper.SendReceiveData("InviteFriends", JsonHelper.ToJson(parameters), delegate(RequestResult receivedData, string serverTime) {
            if (receivedData != null) {
            }
        }, null);
    }
}
