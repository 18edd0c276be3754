/*
 * Drives the client from start-up to a connected game. Start registers startDiscovery with a
 * NetworkDetector, and each network change starts a UDP discovery toward a broadcast address. The
 * first answer that arrives while no client exists creates a NetworkInterfaceClient for that
 * server; later answers only refresh the debug text. Messages and progress reach the Text through
 * postToMainThread.
 */
using UnityEngine;
using UnityEngine.UI;

/*
 * Écran de démarrage du client : détecte le réseau, cherche le serveur de jeu par UDP, s'y
 * connecte et affiche la progression du chargement.
 */
public class GameScreen : ThreadedMonoBehavior, ProgressListener, ServerDetectedListener
{
    // Adresse où envoyer la détection ; vide : l'adresse de broadcast de la carte détectée
    public string ipBroadcast;
    public Text messageText;
    public Text debugText;

    /// <summary>
    /// Set in Start and read by the static debug, which therefore works only after Start has run.
    /// </summary>
    private static GameScreen instance;
    private DiscoveryServerProcess discoveryServerProcess;
    private NetworkInterfaceClient networkInterfaceClient;
    /// <summary>
    /// Kept so that progress updates can append a percentage to the latest message rather than
    /// replace it.
    /// </summary>
    private string lastMessage = "";

    void Start()
    {
        instance = this;
        Localisation.setLocale(Localisation.locale);
        NetworkDetector networkDetector = new NetworkDetector();
        networkDetector.addOnChangeListener(startDiscovery);
        networkDetector.start();
    }

    private void startDiscovery(NetworkCard networkCard)
    {
        // A non-empty ipBroadcast field overrides the card's broadcast address. A null card with
        // no override leaves ip null, and the error message is shown.
        string ip = string.IsNullOrEmpty(ipBroadcast) ? networkCard?.IpBroadcast : ipBroadcast;
        if (ip == null)
        {
            onMessageUpdate("Aucun réseau pour chercher le serveur", true);
            return;
        }
        discoveryServerProcess = new DiscoveryServerProcess(Conf.PORT_UDP_DISCOVERY, Conf.DISCOVERY_TIMEOUT, Conf.DISCOVERY_MESSAGE_KEY, Conf.DISCOVERY_MESSAGE_ANSWER, ip,
            (string ipServer, byte[] datas) => postToMainThread(() =>
            {
                // The check runs on the main thread, where networkInterfaceClient is also set and
                // cleared. An answer that comes while a client exists therefore only refreshes the
                // debug text.
                if (networkInterfaceClient == null)
                {
                    onServerDetected(new ServerGame(ipServer));
                }
                else
                {
                    onServerPing(ipServer);
                }
            }));
        discoveryServerProcess.Start();
    }

    public void onServerDetected(ServerGame serverGame)
    {
        Debug.Log("Serveur détecté : " + serverGame.Ip);
        // The client is added to this same GameObject. It gets this screen as its progress
        // listener and, through ZENNETOReceiver, as the target of disconnect orders.
        networkInterfaceClient = gameObject.AddComponent<NetworkInterfaceClient>();
        networkInterfaceClient.IpServer = serverGame.Ip;
        networkInterfaceClient.ZennetoReceiver = new ZENNETOReceiver(this);
        networkInterfaceClient.ProgressListener = this;
        networkInterfaceClient.StartConnection();
    }

    public void onServerPing(string ipServer)
    {
        debug("Serveur : " + ipServer);
    }

    // Déconnecte le client ; la prochaine réponse du serveur le reconnecte
    public void disconnect(string error = null)
    {
        if (networkInterfaceClient != null)
        {
            networkInterfaceClient.Stop();
            networkInterfaceClient = null;
        }
        ZENNETOHeadsetManager.unloadVRApi();
        if (error != null)
        {
            onMessageUpdate(error, true);
        }
    }

    public void onMessageUpdate(string message, bool isError = false)
    {
        postToMainThread(() =>
        {
            lastMessage = message;
            messageText.text = message;
            messageText.color = isError ? Color.red : Color.white;
        });
    }

    public void onProgressUpdate(long currentProgress, long maxProgress)
    {
        // Example: with lastMessage "Chargement", 50 of 200 shows "Chargement 25 %"; the long
        // division truncates, and a maxProgress of 0 or less shows 100 %.
        postToMainThread(() => messageText.text = lastMessage + " " + (maxProgress > 0 ? 100 * currentProgress / maxProgress : 100) + " %");
    }

    public static void debug(string text)
    {
        // Unlike onMessageUpdate, this sets the text at once, without going through
        // postToMainThread.
        instance.debugText.text = text;
    }

    void OnDisable()
    {
        if (discoveryServerProcess != null)
        {
            discoveryServerProcess.Stop();
        }
        // disconnect also unloads the VR API even when no client was connected.
        disconnect();
    }
}
