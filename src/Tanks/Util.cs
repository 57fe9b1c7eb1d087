/*
 * Builds a user's Graph picture address and turns Graph JSON, parsed by MiniJSON, into a flat
 * profile map or the list of friend entries that SocialFriend's constructor reads.
 */
using System.Collections.Generic;
using System.Linq;
using MiniJSON;

namespace Tanks {
    /// <summary>
    /// Reads Facebook's Graph replies.
    /// </summary>
    public static class Util {
        public static string GetPictureURLById(string id) {
            return "https://graph.facebook.com/" + id + "/picture";
        }

        public static Dictionary<string, string> DeserializeJSONProfile(string text) {
            var profile = (Dictionary<string, object>)Json.Deserialize(text);
            // Concatenating with an empty string turns every value into text, and a null value
            // becomes an empty string.
            return profile.ToDictionary(p => p.Key, p => string.Empty + p.Value);
        }

        /// <summary>
        /// The entries under friends.data.
        /// </summary>
        public static List<object> DeserializeJSONFriends(string text) {
            var profile = (Dictionary<string, object>)Json.Deserialize(text);
            return (List<object>)((Dictionary<string, object>)profile["friends"])["data"];
        }
    }
}
