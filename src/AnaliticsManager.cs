/*
 * Reports how many friends were invited as one analytics event with a count field.
 */
using System.Collections.Generic;

public static class AnaliticsManager {
    public static void FriendInvite(int count) {
        UnityEngine.Analytics.Analytics.CustomEvent("FriendInvite", new Dictionary<string, object> { { "count", count } });
    }
}
