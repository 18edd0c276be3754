/*
 * Finds servers on the local network over UDP by broadcasting a key message and waiting for a
 * reply that starts with its length. Start launches a background thread that runs LoopDetection
 * until Stop clears the shared isRunning flag. Each pass sends one broadcast, waits up to timeout
 * milliseconds and checks at most one reply. A matching reply fires OnServerDetected on that
 * background thread and records when the server was seen. The next broadcasts then append that
 * server's address to the key until TimeMinBetweenTwoSameDetection milliseconds have passed.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Debug = UnityEngine.Debug;

/*
 * Process de détection du serveur sur le réseau
 * Fonctionne avec un protocole UDP
 * On upload régulièrement un message en broadcast sur le réseau
 * Si un serveur répond, on appelle la lambda en callback
 */
public class DiscoveryServerProcess
{
    private int port;
    private int timeout;
    /// <summary>
    /// Window in milliseconds during which a detected server is listed in the broadcast; the
    /// constructor sets it to the timeout value.
    /// </summary>
    private int timeMinBetweenTwoSameDetection;
    private string messageKey;
    private string messageToReceive;
    private UdpClient udpClient;

    private string ipBroadcast;
    /// <summary>
    /// Start and Stop write this flag on the caller's thread and the detection thread reads it;
    /// volatile makes the change visible there.
    /// </summary>
    private volatile bool isRunning;
    private System.Action<string, byte[]> onServerDetected;

    public System.Action<string, byte[]> OnServerDetected
    {
        get => onServerDetected;
        set => onServerDetected = value;
    }

    public string IpBroadcast
    {
        get => ipBroadcast;
        set => ipBroadcast = value;
    }

    public int TimeMinBetweenTwoSameDetection
    {
        get => timeMinBetweenTwoSameDetection;
        set => timeMinBetweenTwoSameDetection = value;
    }

    public DiscoveryServerProcess(int port, int timeout, string messageKey, string messageToReceive, string ipBroadcast = "255.255.255.255", System.Action<string, byte[]> onServerDetected = null)
    {
        this.port = port;
        this.timeout = timeout;
        this.TimeMinBetweenTwoSameDetection = timeout;
        this.messageKey = messageKey;
        this.messageToReceive = messageToReceive;
        this.IpBroadcast = ipBroadcast;
        this.OnServerDetected = onServerDetected;
    }

    public void Start()
    {
        // Only one detection thread runs per instance, so a second Start before Stop throws.
        if (this.isRunning)
        {
            throw new System.Exception("DiscoverServerProcess already running");
        }
        this.isRunning = true;
        Thread myThread = new Thread(LoopDetection);
        myThread.Start();
    }

    public void Stop()
    {
        if (!this.isRunning)
        {
            throw new System.Exception("DiscoverServerProcess not running");
        }
        // Stop does not join the thread; the loop sees the flag at its next 10 ms poll or loop
        // check, so a reply already waiting may still be handled after Stop returns.
        this.isRunning = false;
    }


    private void LoopDetection()
    {
        // Last detection time in milliseconds for each server address; it is used only on the
        // detection thread, so it needs no lock.
        Dictionary<string, long> serversDetectedLastTime = new Dictionary<string, long>();

        Debug.Log("Détection UDP");
        while (this.isRunning)
        {
            try
            {
                IPEndPoint RemoteIpEndPoint = new IPEndPoint(IPAddress.Any, 0);
                // The payload is the ASCII key followed by the recent servers, each preceded by a
                // comma; a key with two recent servers gives key,addrA,addrB.
                byte[] data = System.Text.Encoding.ASCII.GetBytes(this.messageKey + this.GetCurrentlyBannedIps(serversDetectedLastTime));
                using UdpClient udpClientResponse = new UdpClient();
                udpClientResponse.Client.SendTimeout = this.timeout;
                udpClientResponse.Client.ReceiveTimeout = this.timeout;
                udpClientResponse.EnableBroadcast = true;
                udpClientResponse.Send(data, data.Length, new IPEndPoint(IPAddress.Parse(this.IpBroadcast), this.port));
                Debug.Log("On envoie un message UDP");

                // On attend la réponse
                long startTimeMs = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;

                // Polls every 10 ms instead of blocking in Receive, so a Stop or the timeout ends
                // the wait; the loop always sleeps at least once for 10 ms.
                do
                {
                    System.Threading.Thread.Sleep(10);
                    if (!this.isRunning || udpClientResponse.Available > 0)
                    {
                        break;
                    }
                }
                while ((DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond - startTimeMs) < this.timeout);

                if (udpClientResponse.Available > 0)
                {
                    byte[] receiveBytes = udpClientResponse.Receive(ref RemoteIpEndPoint);
                    // The reply must start with an Int32 length read with BitConverter in machine
                    // byte order, followed by that many UTF-8 bytes. It is accepted only if the
                    // length equals messageToReceive's length, fits in the datagram and the text
                    // matches exactly.
                    if (receiveBytes != null && receiveBytes.Length >= Conf.SIZE_INT)
                    {
                        string ipServerResponded = RemoteIpEndPoint.Address.ToString();
                        int messageSize = System.BitConverter.ToInt32(receiveBytes, 0);
                        if (messageSize == this.messageToReceive.Length && messageSize <= receiveBytes.Length - Conf.SIZE_INT)
                        {
                            string receivedMessage = System.Text.Encoding.UTF8.GetString(receiveBytes, Conf.SIZE_INT, messageSize);
                            Debug.Log("Message udp received = " + receivedMessage);

                            if (receivedMessage == this.messageToReceive)
                            {
                                if (this.OnServerDetected != null)
                                {
                                    // The whole datagram, length prefix included, is handed to the
                                    // callback.
                                    this.OnServerDetected(ipServerResponded, receiveBytes);
                                }
                                // The time is stamped after the callback, so the server is listed
                                // from the next broadcast on.
                                serversDetectedLastTime[ipServerResponded] = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
                            }
                        }
                    }
                }
            }
            catch (SocketException e)
            {
                // A timeout is expected when no server answers within timeout ms; other socket
                // errors are logged and the loop goes on.
                if (e.SocketErrorCode != SocketError.TimedOut) // Inutile d'exporter en debug le timeout
                {
                    Debug.LogException(e);
                }
            }
        }
        Debug.Log("DiscoverServerProcess stopped");
    }

    private string GetCurrentlyBannedIps(Dictionary<string, long> serversDetectedLastTime)
    {
        if (serversDetectedLastTime == null)
        {
            return "";
        }
        string ips = "";
        foreach (KeyValuePair<string, long> keyValuePair in serversDetectedLastTime)
        {
            // With the window at 2000 ms, a server stamped 1500 ms ago is listed and one stamped
            // 2500 ms ago is not; entries are only filtered, never removed.
            if ((DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond - keyValuePair.Value) < this.TimeMinBetweenTwoSameDetection)
            {
                ips += "," + keyValuePair.Key;
            }
        }
        return ips;
    }
}
