/// <summary>
/// The server's answer to a command: "OK", or the localization key of the error.
/// </summary>
public class RequestResult {
    public string ErrorKey;
}
