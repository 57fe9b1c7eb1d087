using System;
using UnityEngine;

/// <summary>
/// The message dialog. It keeps the title and text now shown.
/// </summary>
public class DialogScreen : MonoBehaviour {
    public static string title;
    public static string text;

    public static void ShowInfo(string text, string title = "", string button = "Ok", Action onOk = null, Action onClose = null) {
        DialogScreen.title = title;
        DialogScreen.text = text;
        Debug.Log("Dialog " + title + ": " + text + " [" + button + "]");
    }
}

/// <summary>
/// The busy screen shown while a request runs.
/// </summary>
public class ActionScreen : MonoBehaviour {
    public static bool shown;

    public static void Hide() {
        shown = false;
    }
}
