// Carte réseau connectée, telle que NetworkDetector la signale
public class NetworkCard
{
    public NetworkCard()
    {
    }

    /// <summary>
    /// Type and IpBroadcast are not set here and stay null until they are assigned.
    /// </summary>
    public NetworkCard(string name, string description, string ip)
    {
        Name = name;
        Description = description;
        Ip = ip;
    }

    public string Name { get; set; }
    public string Description { get; set; }
    public string Ip { get; set; }
    public string Type { get; set; }
    /// <summary>
    /// GameScreen sends discovery here when its own ipBroadcast is empty.
    /// </summary>
    public string IpBroadcast { get; set; }
}
