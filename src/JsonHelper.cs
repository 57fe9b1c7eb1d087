/*
 * Converts server command parameters and replies to and from JSON text with Newtonsoft.Json.
 */
using Newtonsoft.Json;

public static class JsonHelper {
    public const string EmptyParameters = "{}";

    public static string ToJson(object value) {
        return JsonConvert.SerializeObject(value);
    }

    public static T JsonTo<T>(string json) {
        return JsonConvert.DeserializeObject<T>(json);
    }
}
