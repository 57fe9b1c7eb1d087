using System;
using System.Net;
using System.Net.Http;
using UnityEngine;

/// <summary>
/// Sends commands to the game's server and hands the reply to the callbacks, on the caller's thread.
/// </summary>
public static class NetworkHelper {
    /// <summary>
    /// The server's address; each command is posted to ServerUrl + command.
    /// </summary>
    public static string ServerUrl = "http://localhost:8080/";
    private static HttpClient client = new HttpClient();

    /// <summary>
    /// Status 200 gives onSuccess the reply, as it is for string or else read from JSON, and the
    /// server time. Another status gives onError the RequestResult, and no answer gives onFail the
    /// message. A handler that is null is skipped and the outcome logged.
    /// </summary>
    public static void SendReceiveData<T>(string command, string parametersJson, Action<T, string> onSuccess, Action<RequestResult> onError, Action<string> onFail = null) {
        HttpResponseMessage response;
        try {
            response = client.PostAsync(ServerUrl + command, new StringContent(parametersJson)).Result;
        } catch (Exception ex) {
            var message = ex.GetBaseException().Message;
            if (onFail != null) {
                onFail(message);
            } else {
                Debug.Log(command + " failed: " + message);
            }
            return;
        }

        var body = response.Content.ReadAsStringAsync().Result;
        if (response.StatusCode != HttpStatusCode.OK) {
            var error = JsonHelper.JsonTo<RequestResult>(body);
            if (onError != null) {
                onError(error);
            } else {
                Debug.Log(command + " error: " + error.ErrorKey);
            }
        } else if (onSuccess != null) {
            var serverTime = response.Headers.Date.HasValue ? response.Headers.Date.Value.ToString("r") : string.Empty;
            onSuccess(typeof(T) == typeof(string) ? (T)(object)body : JsonHelper.JsonTo<T>(body), serverTime);
        } else {
            Debug.Log(command + ": " + body);
        }
    }
}
