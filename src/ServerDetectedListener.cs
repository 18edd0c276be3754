/// <summary>
/// Notified when a server game is detected or a server IP pings.
/// </summary>
public interface ServerDetectedListener
{
    void onServerDetected(ServerGame serverGame);
    void onServerPing(string ipServer);
}
