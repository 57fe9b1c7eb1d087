// A plain stand-in for the game's server, not the server: an HttpListener on a loopback port that keeps
// one player's state in memory and computes each answer from what it was sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

public class GameServer {
    /// <summary>
    /// The gold owed for each new friend.
    /// </summary>
    public const int FriendReward = 50;
    private const string Ok = "{\"ErrorKey\":\"OK\"}";
    private HttpListener listener = new HttpListener();
    public string url;
    public JArray friends = new JArray();
    public int owed;
    public int invites;
    public List<string> links = new List<string>();

    public void Start() {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        listener.Prefixes.Add(url);
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public void Stop() {
        listener.Close();
    }

    private void Serve() {
        while (true) {
            HttpListenerContext context;
            try {
                context = listener.GetContext();
            } catch (Exception) {
                return;
            }
            var reply = Ok;
            try {
                var parameters = JObject.Parse(new StreamReader(context.Request.InputStream).ReadToEnd());
                reply = Answer(context.Request.Url.AbsolutePath.Trim('/'), parameters);
            } catch (Exception ex) {
                context.Response.StatusCode = 400;
                reply = new JObject { { "ErrorKey", ex.Message } }.ToString();
            }
            var body = Encoding.UTF8.GetBytes(reply);
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }

    private JToken Find(JToken id) {
        return friends.FirstOrDefault(f => (string)f["socialId"] == (string)id);
    }

    private string Answer(string command, JObject parameters) {
        switch (command) {
            case "AddFriends":
                foreach (var id in parameters["sl"].Where(id => Find(id) == null)) {
                    friends.Add(new JObject { { "socialId", id }, { "activity", -1 } });
                    owed += FriendReward;
                }
                return Ok;
            case "DeleteFriend":
                var friend = Find(parameters["s"]);
                if (friend == null) {
                    throw new InvalidOperationException("NO_FRIEND");
                }
                friend.Remove();
                return Ok;
            case "GetFriendList":
                return friends.ToString();
            case "CheckFriends":
                return owed.ToString();
            case "ClaimReward":
                if (owed == 0) {
                    throw new InvalidOperationException("NO_REWARD");
                }
                owed = 0;
                return Ok;
            case "InviteFriends":
                invites += (int)parameters["j"];
                return Ok;
            case "AccountLinked":
                links.Add((string)parameters["id"]);
                return Ok;
        }
        throw new InvalidOperationException("UNKNOWN_COMMAND");
    }
}
