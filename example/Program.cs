/*
 * Runs the game's social calls outside the engine: it points NetworkHelper at a local GameServer,
 * fills FB with the graph those calls read, and prints each callback's result. FB answers at once
 * and NetworkHelper blocks on each post, so every callback here runs before the next statement
 * starts and the output follows the call order.
 */
using System;
using Facebook;
using UnityEngine;

/// <summary>
/// Does the engine's part: starts the game-server stand-in, gives Facebook a player and two friends,
/// clicks a button and runs the social jobs, printing each result.
/// </summary>
public static class Program {
    public static void Main() {
        var server = new GameServer();
        server.Start();
        // Set after Start, because Start picks the free loopback port that this address names.
        NetworkHelper.ServerUrl = server.url;

        FB.IsInitialized = true;
        FB.player = "100";
        FB.users["100"] = "Ivan Petrov";
        FB.users["101"] = "Anna Smirnova";
        FB.users["102"] = "Oleg Ivanov";
        FB.friends.AddRange(new [] { "101", "102" });
        // The app request below sends to these picked ids, so both friends reach the server.
        FB.picked = FB.friends.ToArray();
        PlayerPrefs.SetString("PlayerLogin", "fb" + FB.player);

        var button = new GameObject("Button").AddComponent<ClickPlayer>();
        button.clip = new AudioClip { name = "click" };
        button.SendMessage("OnClick");

        var manager = SocialManager.Instance;
        manager.LogIn();
        Console.WriteLine("Logged in: " + manager.IsLoggedIn() + " as " + FB.UserId);
        manager.GetFriendList(delegate {
            Console.WriteLine("Friends on the server: " + SocialManager.friendList.Count);
        });
        manager.GetSocialFriends(delegate {
            Console.WriteLine("Facebook friends: " + SocialManager.socialFriendList.Count + ", found 'anna': " + manager.FindFriends("anna")[0].name);
        }, delegate {
            Console.WriteLine("Facebook friends failed");
        });
        manager.FBCallAppRequest(delegate {
            Console.WriteLine("Invites sent");
        });
        manager.GetFriendList(delegate {
            foreach (var friend in SocialManager.friendList) {
                Console.WriteLine("Friend " + friend.socialId + ": " + friend.name + ", " + friend.pic);
            }
        });
        // Once both picked friends are added, the server owes 2 × 50 = 100. The claim is nested so
        // it gets that amount, and the gold line then shows it added.
        manager.CheckReward(delegate(int reward) {
            Console.WriteLine("Reward owed: " + reward);
            manager.ClaimReward(reward, delegate(bool claimed) {
                Console.WriteLine("Claimed: " + claimed);
            });
        });
        Console.WriteLine("Gold: " + Query.instance.CurrentUser.gold);
        server.Stop();
    }
}
