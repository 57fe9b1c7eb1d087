using System;
using UnityEngine;

/// <summary>
/// The player's account: the current user, the gold shown and the linked accounts.
/// </summary>
public class Query {
    public static Query instance = new Query();
    public User CurrentUser = new User();
    /// <summary>
    /// Raised by MoneyChanged, for whatever shows the gold.
    /// </summary>
    public event Action onMoneyChanged = delegate {};

    public void MoneyChanged() {
        onMoneyChanged();
    }

    /// <summary>
    /// Sends the link to the server. On success the id is stored as PlayerTWID and Google Play needs
    /// no link any more.
    /// </summary>
    public void AccountLinked(int type, string id, string token, bool relink, bool autolink) {
        NetworkHelper.SendReceiveData("AccountLinked", JsonHelper.ToJson(new { type, id, token, relink, autolink }), delegate(RequestResult receivedData, string serverTime) {
            PlayerPrefs.SetString("PlayerTWID", id);
            Tanks.Heap.GPNeedLink = false;
        }, null);
    }
}

public class User {
    public int id;
    public int gold;

    public void AddGoldWithoutLimits(int value) {
        gold += value;
    }
}
