/// <summary>
/// The base of the services that send commands to the game's server.
/// </summary>
public abstract class AbstractService {
}
