// A plain stand-in for the Google Play and Game Center plugins (sign-in services), not the plugins:
// only what the game's scripts call, answering from the device state that a caller gives it.
using System;
using UnityEngine;

namespace SA.Common.Pattern {
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour, new() {
        private static T instance;

        public static T Instance {
            get { return instance ?? (instance = new T()); }
        }

        public static bool HasInstance {
            get { return instance != null; }
        }
    }
}

public enum GPConnectionState {
    STATE_DISCONNECTED,
    STATE_CONNECTED
}

public enum GP_PlayServicesStatus {
    SERVICE_AVAILABLE,
    SERVICE_MISSING
}

public class GooglePlayConnectionResult {
    public bool IsSuccess;
    public string code;
}

public class GooglePlayer {
    public string playerId;
}

public class GooglePlayConnection : SA.Common.Pattern.Singleton<GooglePlayConnection> {
    public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived = delegate {};
    public static GPConnectionState State = GPConnectionState.STATE_DISCONNECTED;
    public bool IsInitialized;
    /// <summary>
    /// The player signed in on the device; null when nobody is.
    /// </summary>
    public GooglePlayer devicePlayer;

    public void Connect() {
        var connected = devicePlayer != null;
        State = connected ? GPConnectionState.STATE_CONNECTED : GPConnectionState.STATE_DISCONNECTED;
        GooglePlayManager.Instance.player = devicePlayer;
        ActionConnectionResultReceived(new GooglePlayConnectionResult { IsSuccess = connected, code = connected ? "SUCCESS" : "SIGN_IN_REQUIRED" });
    }
}

public class GooglePlayManager : SA.Common.Pattern.Singleton<GooglePlayManager> {
    public GooglePlayer player;
    public GP_PlayServicesStatus servicesStatus = GP_PlayServicesStatus.SERVICE_AVAILABLE;

    public GP_PlayServicesStatus GetPlayServicesStatus() {
        return servicesStatus;
    }
}

public class GameCenterPlayer {
    public string Id;
}

public static class GameCenterManager {
    public static GameCenterPlayer Player;
}
