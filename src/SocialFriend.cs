using System.Collections.Generic;

/// <summary>
/// A friend from the social network's list. The name's first word is the name and the rest the surname.
/// </summary>
public class SocialFriend {
    public string id;
    public string name;
    public string surname;
    public string pic;

    public SocialFriend(object entry) {
        var data = (Dictionary<string, object>)entry;
        var names = ((string)data["name"]).Split(new [] {' '}, 2);
        id = (string)data["id"];
        name = names[0];
        surname = names.Length > 1 ? names[1] : null;
        pic = (string)((Dictionary<string, object>)((Dictionary<string, object>)data["picture"])["data"])["url"];
    }
}
