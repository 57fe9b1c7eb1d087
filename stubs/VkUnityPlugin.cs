// A plain stand-in for the VK Unity plugin (a sign-in service and social network), not the plugin:
// only what the game's scripts call, answering at once from the users and the player that a caller gives it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace com.playGenesis.VkUnityPlugin {
    public class VkSettings {
        public bool forceOAuth;
        public bool revoke;
    }

    public class VKError {
        public string error_msg;
    }

    public class VKRequest {
        public string url;
        public Action<VKRequest> CallBackFunction;
        public VKError error;
        public string response;
    }

    public class VKUser {
        public long id;
        public string first_name;
        public string last_name;
        public string photo_100;

        public static VKUser Deserialize(object user) {
            return JObject.FromObject(user).ToObject<VKUser>();
        }
    }

    public class VkApi {
        private static VkApi instance;
        public bool IsUserLoggedIn;
        public event Action LoggedIn = delegate {};
        /// <summary>
        /// Read on the next Login.
        /// </summary>
        public VkSettings settings = new VkSettings();
        /// <summary>
        /// The player who logs in, and the other users that users.get knows.
        /// </summary>
        public VKUser player;
        public List<VKUser> users = new List<VKUser>();

        public static VkApi VkApiInstance {
            get { return instance ?? (instance = new VkApi()); }
        }

        public void Login() {
            Debug.Log("VK login, forceOAuth " + settings.forceOAuth + ", revoke " + settings.revoke);
            IsUserLoggedIn = true;
            LoggedIn();
        }

        public void Logout() {
            IsUserLoggedIn = false;
        }

        /// <summary>
        /// Answers users.get with the player, or with the users named in user_ids.
        /// </summary>
        public void Call(VKRequest request) {
            var ids = Regex.Match(request.url, @"[?&]user_ids=([^&]*)");
            if (!IsUserLoggedIn || request.url.Split('?')[0] != "users.get") {
                request.error = new VKError { error_msg = "Can't call " + request.url };
            } else {
                var found = ids.Success ? users.Where(u => ids.Groups[1].Value.Split(',').Contains(u.id.ToString())).ToList() : new List<VKUser> { player };
                request.response = JsonConvert.SerializeObject(new { response = found });
            }
            request.CallBackFunction(request);
        }
    }
}
