// A small replacement of MiniJSON that hands the parsing to Newtonsoft.Json.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiniJSON {
    public static class Json {
        /// <summary>
        /// Gives Dictionary&lt;string, object&gt;, List&lt;object&gt;, string, long, double, bool or null.
        /// </summary>
        public static object Deserialize(string json) {
            return ToObject(JToken.ReadFrom(new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None }));
        }

        private static object ToObject(JToken token) {
            if (token is JObject) {
                return ((JObject)token).Properties().ToDictionary(p => p.Name, p => ToObject(p.Value));
            }
            if (token is JArray) {
                return token.Select(ToObject).ToList();
            }
            return ((JValue)token).Value;
        }
    }
}
