/*
 * Stand-in for the game's server (a game's server is not rebuilt): it speaks what the client's
 * NetworkInterfaceClient and DiscoveryServerProcess read, and the three localisation calls of the
 * games API, on 127.0.0.1 only. It serves a folder: `scene` (the uncompressed scene), and as it
 * has them `heavy`, `shaderparams`, `updates` ([int size][packet] each), `lost` (packet numbers
 * left out of the UDP stream) and `localisations/`.
 * Usage: GameServer <gameId> <folder>
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ZENNETO.Utils;

public class GameServer
{
    public const int HTTP_PORT = 47080;

    private readonly string gameId;
    private readonly string folder;
    private readonly TextWriter log;
    private UdpClient discovery;
    private UdpClient quaternions;
    private TcpListener tcp;
    private HttpListener http;
    private volatile bool running;

    public GameServer(string gameId, string folder, TextWriter log)
    {
        this.gameId = gameId;
        this.folder = folder;
        this.log = TextWriter.Synchronized(log);
    }

    public static void Main(string[] args)
    {
        new GameServer(args[0], args[1], Console.Out).Start();
        Thread.Sleep(Timeout.Infinite);
    }

    public void Start()
    {
        running = true;
        discovery = new UdpClient(new IPEndPoint(IPAddress.Loopback, Conf.PORT_UDP_DISCOVERY));
        quaternions = new UdpClient(new IPEndPoint(IPAddress.Loopback, Conf.PORT_UDP_CALLBACK_CLIENT));
        tcp = new TcpListener(IPAddress.Loopback, Conf.PORT_TCP_CALLBACK_CLIENT);
        tcp.Start();
        http = new HttpListener();
        http.Prefixes.Add("http://127.0.0.1:" + HTTP_PORT + "/");
        http.Start();
        background(discoveryLoop);
        background(quaternionLoop);
        background(() => serveClient(tcp.AcceptTcpClient()));
        background(() => serveHttp(http.GetContext()));
        log.WriteLine("Serveur du jeu " + gameId + " prêt sur 127.0.0.1");
    }

    public void Stop()
    {
        running = false;
        discovery.Close();
        quaternions.Close();
        tcp.Stop();
        http.Close();
    }

    // Runs the step again and again until the server stops; an error is logged.
    private void background(Action step)
    {
        new Thread(() =>
        {
            while (running)
            {
                try
                {
                    step();
                }
                catch (Exception e) when (running)
                {
                    log.WriteLine("Erreur : " + e.Message);
                }
                catch (Exception)
                {
                }
            }
        }) { IsBackground = true }.Start();
    }

    private void discoveryLoop()
    {
        IPEndPoint from = null;
        string message = Encoding.ASCII.GetString(discovery.Receive(ref from));
        if (message.StartsWith(Conf.DISCOVERY_MESSAGE_KEY) && !message.Substring(Conf.DISCOVERY_MESSAGE_KEY.Length).Split(',').Contains("127.0.0.1"))
        {
            List<byte> answer = new List<byte>();
            ByteUtils.encodeString(answer, Conf.DISCOVERY_MESSAGE_ANSWER);
            discovery.Send(answer.ToArray(), answer.Count, from);
            log.WriteLine("Détection : réponse à " + from);
        }
    }

    private void quaternionLoop()
    {
        IPEndPoint from = null;
        byte[] datas = quaternions.Receive(ref from);
        int index = 0;
        if (ByteUtils.byteToShort(datas, ref index) == Conf.RECEIVER_SEND_QUATERNION)
        {
            log.WriteLine("Quaternion de la caméra : " + ByteUtils.byteToQuaternion(datas, ref index));
        }
    }

    private void serveClient(TcpClient client)
    {
        using (client)
        {
            NetworkStream stream = client.GetStream();
            StreamUtils.receiveInt(stream);
            log.WriteLine("Client connecté, plateforme " + StreamUtils.receiveInt(stream));

            List<byte> infos = new List<byte>();
            ByteUtils.encodeString(infos, gameId);
            ByteUtils.encodeString(infos, read("shaderparams"));
            StreamUtils.sendBytes(stream, infos);

            byte[] scene = CompressionUtils.Compress(CompressionUtils.Algorithm.GZIP, File.ReadAllBytes(Path.Combine(folder, "scene")));
            byte[] heavy = File.Exists(Path.Combine(folder, "heavy"))
                ? CompressionUtils.Compress(CompressionUtils.Algorithm.LZ4, File.ReadAllBytes(Path.Combine(folder, "heavy")))
                : new byte[0];
            StreamUtils.sendLong(stream, scene.Length);
            StreamUtils.sendBytes(stream, scene.Concat(heavy).ToArray());

            int answer = StreamUtils.receiveInt(stream);
            log.WriteLine("Réponse du client : " + answer + (answer == -2 ? " " + StreamUtils.receiveString(stream) : ""));
            if (answer != 3)
            {
                return;
            }

            Dictionary<int, byte[]> packets = readPackets();
            IPAddress address = ((IPEndPoint)client.Client.RemoteEndPoint).Address;
            bool connected = true;
            new Thread(() => sendUpdates(packets, address, ref connected)) { IsBackground = true }.Start();
            try
            {
                answerClient(stream, packets);
            }
            catch (EndOfStreamException)
            {
                // The client has closed its connection.
            }
            finally
            {
                connected = false;
                log.WriteLine("Client déconnecté");
            }
        }
    }

    // Ten packets a second, in order, leaving out the lost ones.
    private void sendUpdates(Dictionary<int, byte[]> packets, IPAddress address, ref bool connected)
    {
        HashSet<string> lost = new HashSet<string>(read("lost").Split(new[] { ' ', ',', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries));
        using (UdpClient sender = new UdpClient())
        {
            foreach (KeyValuePair<int, byte[]> packet in packets.OrderBy(p => p.Key))
            {
                Thread.Sleep(100);
                if (!connected || !running)
                {
                    return;
                }
                if (!lost.Contains(packet.Key.ToString()))
                {
                    sender.Send(packet.Value, packet.Value.Length, new IPEndPoint(address, Conf.PORT_UDP_UPDATE_SCENE));
                }
            }
        }
    }

    private void answerClient(NetworkStream stream, Dictionary<int, byte[]> packets)
    {
        byte[] message;
        while ((message = StreamUtils.receiveBytes(stream)) != null && message.Length >= Conf.SIZE_SHORT)
        {
            int index = 0;
            short type = ByteUtils.byteToShort(message, ref index);
            if (type == Conf.RECEIVER_NEED_RETRIEVE_PACKET)
            {
                List<byte> answer = new List<byte>();
                List<int> numbers = new List<int>();
                while (index < message.Length)
                {
                    int number = ByteUtils.byteToInteger(message, ref index);
                    if (packets.ContainsKey(number))
                    {
                        ByteUtils.integer(answer, packets[number].Length);
                        answer.AddRange(packets[number]);
                        numbers.Add(number);
                    }
                }
                StreamUtils.sendBytes(stream, answer);
                log.WriteLine("Paquets renvoyés : " + string.Join(",", numbers));
            }
            else if (type == Conf.RECEIVER_HAS_CRITICAL_ERROR)
            {
                log.WriteLine("Erreur du client : " + ByteUtils.byteToString(message, ref index));
            }
        }
    }

    private Dictionary<int, byte[]> readPackets()
    {
        Dictionary<int, byte[]> packets = new Dictionary<int, byte[]>();
        byte[] updates = File.Exists(Path.Combine(folder, "updates")) ? File.ReadAllBytes(Path.Combine(folder, "updates")) : new byte[0];
        int index = 0;
        while (index < updates.Length)
        {
            int size = ByteUtils.byteToInteger(updates, ref index);
            byte[] packet = ByteUtils.getRange(updates, index, size);
            packets[ByteUtils.byteToInteger(packet)] = packet;
            index += size;
        }
        return packets;
    }

    private string read(string name)
    {
        string path = Path.Combine(folder, name);
        return File.Exists(path) ? File.ReadAllText(path) : "";
    }

    // The games API: <gameId>/localisations/version, <gameId>/localisations and <gameId>/localisations/template.
    private void serveHttp(HttpListenerContext context)
    {
        using (HttpListenerResponse response = context.Response)
        {
            List<string> path = context.Request.Url.AbsolutePath.Trim('/').Split('/').ToList();
            int at = path.LastIndexOf("localisations");
            Dictionary<string, string> form = new StreamReader(context.Request.InputStream).ReadToEnd()
                .Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries).Select(f => f.Split(new[] { '=' }, 2))
                .ToDictionary(f => WebUtility.UrlDecode(f[0]), f => f.Length > 1 ? WebUtility.UrlDecode(f[1]) : "");
            string localisations = Path.Combine(folder, "localisations");
            string body = null;
            bool ours = at >= 1 && path[at - 1] == gameId;
            if (ours && at == path.Count - 1 && form.ContainsKey("codes"))
            {
                body = "{\"localisations\": {" + string.Join(",", form["codes"].Split(',')
                    .Where(c => File.Exists(Path.Combine(localisations, c + ".json")))
                    .Select(c => "\"" + c + "\": " + File.ReadAllText(Path.Combine(localisations, c + ".json")))) + "}}";
            }
            else if (ours && at == path.Count - 2 && path[at + 1] == "version")
            {
                body = "{\"versions\": " + File.ReadAllText(Path.Combine(localisations, "versions.json")) + "}";
            }
            else if (ours && at == path.Count - 2 && path[at + 1] == "template" && form.ContainsKey("content"))
            {
                File.WriteAllText(Path.Combine(localisations, "template.json"), form["content"]);
                body = "{}";
            }
            log.WriteLine("HTTP " + context.Request.Url.AbsolutePath + (body == null ? " : 404" : ""));
            response.StatusCode = body == null ? 404 : 200;
            byte[] bytes = Encoding.UTF8.GetBytes(body ?? "{}");
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
