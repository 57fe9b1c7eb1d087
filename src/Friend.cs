/// <summary>
/// A friend as the server sends it. Negative activity means the friend does not play yet.
/// </summary>
public class Friend {
    public string socialId;
    public string name;
    public string pic;
    public int activity;
}
