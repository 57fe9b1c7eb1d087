// A plain stand-in for the Unity engine, not the engine: only what the game's scripts call, so that
// they build and run outside Unity.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        public string name;
    }

    public class Component : Object {
        /// <summary>
        /// Calls the named method of this component by reflection, as the engine does for NGUI's OnClick.
        /// </summary>
        public void SendMessage(string methodName) {
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(this, null);
        }
    }

    public class Behaviour : Component {
        public bool isActiveAndEnabled {
            get { return true; }
        }
    }

    public class MonoBehaviour : Behaviour {
    }

    public class ScriptableObject : Object {
    }

    public class GameObject : Object {
        public GameObject(string name) {
            this.name = name;
        }

        public T AddComponent<T>() where T : Component, new() {
            return new T { name = name };
        }
    }

    public class AudioClip : Object {
    }

    public class AudioSource : Behaviour {
        /// <summary>
        /// The last clip that any source played.
        /// </summary>
        public static AudioClip lastPlayed;

        public void PlayOneShot(AudioClip clip) {
            Debug.Log("Playing " + clip.name);
            lastPlayed = clip;
        }
    }

    public static class Debug {
        public static void Log(object message) {
            Console.WriteLine(message);
        }

        public static void LogError(object message) {
            Console.WriteLine("Error: " + message);
        }
    }

    /// <summary>
    /// Kept in memory for the run.
    /// </summary>
    public static class PlayerPrefs {
        private static Dictionary<string, string> values = new Dictionary<string, string>();

        public static bool HasKey(string key) {
            return values.ContainsKey(key);
        }

        public static string GetString(string key, string defaultValue = "") {
            string value;
            return values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value) {
            values[key] = value;
        }

        public static void DeleteAll() {
            values.Clear();
        }
    }
}

namespace UnityEngine.Analytics {
    public static class Analytics {
        /// <summary>
        /// Every event sent, in order.
        /// </summary>
        public static List<KeyValuePair<string, IDictionary<string, object>>> events = new List<KeyValuePair<string, IDictionary<string, object>>>();

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) {
            Debug.Log("Analytics " + customEventName + ": " + string.Join(", ", eventData));
            events.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
        }
    }
}
