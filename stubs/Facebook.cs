// A plain stand-in for Facebook's Unity SDK (a sign-in service and social graph), not the SDK: only
// what the game's scripts call, answering at once from the state that a caller gives it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace Facebook {
    public enum HttpMethod {
        GET,
        POST
    }

    public class FBResult {
        public string Error;
        public string Text;
    }

    public class FBAppRequestsFilterGroup {
        public string name;
        public List<string> ids;

        public FBAppRequestsFilterGroup(string name, List<string> ids) {
            this.name = name;
            this.ids = ids;
        }
    }

    public static class FB {
        public static bool IsInitialized;
        public static bool IsLoggedIn;
        public static string UserId = string.Empty;
        /// <summary>
        /// The player who logs in; null when nobody does.
        /// </summary>
        public static string player;
        /// <summary>
        /// The graph's users: id and name.
        /// </summary>
        public static Dictionary<string, string> users = new Dictionary<string, string>();
        /// <summary>
        /// The ids of the player's friends.
        /// </summary>
        public static List<string> friends = new List<string>();
        /// <summary>
        /// The ids picked in the request dialog; null cancels it.
        /// </summary>
        public static string[] picked;
        private static int requests;

        public static void Login(string scope, Action<FBResult> callback) {
            IsLoggedIn = player != null;
            UserId = player ?? string.Empty;
            callback(new FBResult { Text = UserId });
        }

        public static void API(string query, HttpMethod method, Action<FBResult> callback) {
            var result = new FBResult();
            var me = Regex.Match(query, @"^/v2\.5/me\?fields=id,name,friends\.limit\((\d+)\)\.fields\([^()]*(\([^()]*\)[^()]*)*\)$");
            var id = query.TrimStart('/');
            if (me.Success && IsLoggedIn) {
                var data = friends.Take(int.Parse(me.Groups[1].Value)).Select(friend => new {
                    id = friend, name = users[friend], picture = new { data = new { url = "https://graph.facebook.com/" + friend + "/picture" } }
                });
                result.Text = JsonConvert.SerializeObject(new { id = UserId, name = users[UserId], friends = new { data } });
            } else if (users.ContainsKey(id)) {
                result.Text = JsonConvert.SerializeObject(new { id, name = users[id] });
            } else {
                result.Error = "Unsupported request: " + query;
            }
            callback(result);
        }

        public static void AppRequest(string message, string[] to, List<object> filters, string[] excludeIds, int? maxRecipients, string data, string title, Action<FBResult> callback) {
            if (picked == null) {
                callback(new FBResult { Text = "{\"cancelled\":true}" });
                return;
            }
            var sent = picked.Except(excludeIds ?? new string[0]).Take(maxRecipients ?? picked.Length);
            callback(new FBResult { Text = JsonConvert.SerializeObject(new { request = (++requests).ToString(), to = sent }) });
        }
    }
}
