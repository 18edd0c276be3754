// Serveur de jeu détecté sur le réseau
public class ServerGame
{
    public ServerGame(string ip)
    {
        Ip = ip;
    }

    public string Ip { get; }
}
