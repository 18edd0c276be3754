/*
 * Checks the network card detector and the UDP discovery of a game server. The discovery test runs
 * against a responder thread listening on loopback port 47010.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;
using ZENNETO.Utils;

public class NetworkTests
{
    [Fact]
    public void theDetectorHandsTheConnectedCardToItsListeners()
    {
        NetworkDetector detector = new NetworkDetector();
        List<NetworkCard> cards = new List<NetworkCard>();
        detector.addOnChangeListener(cards.Add);
        detector.start();

        Assert.Single(cards);
        // The detector must hand over the same card that NetworkUtils reports, or null on both
        // sides when no card is connected.
        Assert.Equal(NetworkUtils.GetCurrentNetworkCard()?.Ip, cards[0]?.Ip);
        Assert.Equal(cards[0] != null, detector.hasConnectedNetwork());
    }

    [Fact]
    public void discoveryCallsBackWithTheAddressOfTheServerThatAnswers()
    {
        List<string> requests = new List<string>();
        using (UdpClient responder = new UdpClient(new IPEndPoint(IPAddress.Loopback, 47010)))
        {
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        IPEndPoint from = null;
                        string request = Encoding.ASCII.GetString(responder.Receive(ref from));
                        lock (requests) requests.Add(request);
                        // Une réponse de même taille mais autre est ignorée
                        byte[] answer = ByteUtils.encodeString(requests.Count == 2 ? "SERVEUR" : "REPONSE");
                        responder.Send(answer, answer.Length, from);
                    }
                }
                catch (SocketException)
                {
                }
            }) { IsBackground = true }.Start();

            List<string> detected = new List<string>();
            // Only the second request is answered with SERVEUR, so the callback must run exactly
            // once, with the loopback address.
            DiscoveryServerProcess discovery = new DiscoveryServerProcess(47010, 300, "CLE", "SERVEUR", "127.0.0.1", (ip, datas) =>
            {
                lock (detected) detected.Add(ip);
            });
            // Counting the entries of /proc/self/fd counts the process's open file descriptors,
            // which works only on Linux, and the peak during discovery may rise by three at most.
            int openFiles = Directory.GetFiles("/proc/self/fd").Length;
            int mostOpenFiles = openFiles;
            discovery.Start();
            Scene.playUntil(() =>
            {
                mostOpenFiles = System.Math.Max(mostOpenFiles, Directory.GetFiles("/proc/self/fd").Length);
                // Thirty requests give discovery enough sends to show whether sockets pile up.
                lock (requests) return requests.Count >= 30;
            });
            discovery.Stop();

            // Chaque envoi ferme sa socket
            Assert.InRange(mostOpenFiles, 0, openFiles + 3);
            Assert.Equal(new[] { "127.0.0.1" }, detected);
            Assert.Equal("CLE", requests[0]);
            // The first request carries the key alone, and the third carries the key and the
            // address after a comma.
            Assert.Equal("CLE,127.0.0.1", requests[2]);
        }
    }
}
