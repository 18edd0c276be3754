/*
 * Runs the client side of a server session. StartConnection runs ThreadFunction on a worker
 * thread, which opens a TCP connection, sends the platform id, receives game information and a
 * scene that may come in two compressed parts, hands both to zennetoReceiver on the main thread
 * and reports the load result back. It then runs updateSceneLoop, which receives numbered update
 * packets over UDP and starts two more threads. One asks the server, over the same TCP stream, for
 * packets whose numbers were skipped and merges them with later ones; the other sends the VR
 * camera rotation every 100 ms. UpdateThreaded logs frame and network rates, and Stop ends the
 * loops by clearing isUpdateLoopRunning and closing the sockets.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ZENNETO.Models;
using ZENNETO.Utils;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class NetworkInterfaceClient : ThreadedMonoBehavior
{
    private string ipServer;
    private ZENNETOReceiver zennetoReceiver;
    private TcpClient tcpClient = new TcpClient();
    private UdpClient udpClient = new UdpClient();
    private UdpClient quaternionUDPclient = new UdpClient();

    /// <summary>
    /// Static, so sendToServer calls from every instance and thread are serialized on the TCP
    /// stream.
    /// </summary>
    private static readonly object _locker = new object();
    private ProgressListener progressListener;
    /// <summary>
    /// Starts at zero with a maximum of one. The update loop signals it when it finds a gap, the
    /// fixer thread waits on it, and Stop releases it so that thread can leave.
    /// </summary>
    private Semaphore tcpCallbackSemaphore = new Semaphore(0, 1);
    /// <summary>
    /// Packet numbers the UDP loop skipped, waiting to be requested over TCP; the loop and the
    /// fixer thread share it under its own lock.
    /// </summary>
    private List<int> missingPacketsNumbers = new List<int>();
    /// <summary>
    /// Holds clones of packets that arrived after a gap, with later packets folded into the last
    /// entry by more. The fixer uses them to adjust recovered packets and drops those at or below a
    /// recovered number.
    /// </summary>
    private List<ZENNETOPacket> mergedPacketsAfterMissed = new List<ZENNETOPacket>();

    private bool isUpdateLoopRunning;
    private bool sceneParsed;
    private int currentRead;
    private DateTime startTime;

    public ProgressListener ProgressListener
    {
        get => progressListener;
        set => progressListener = value;
    }

    public string IpServer
    {
        get => ipServer;
        set => ipServer = value;
    }

    public ZENNETOReceiver ZennetoReceiver
    {
        get => zennetoReceiver;
        set => zennetoReceiver = value;
    }

    public void StartConnection()
    {
        StartThread();
    }

    public override void ThreadFunction()
    {
        try
        {
            if (this.progressListener != null)
            {
                this.progressListener.onMessageUpdate(T.t("En attente de connexion") + " ...");
            }
            this.tcpClient.NoDelay = true;
            // Blocking connect; a failure here or anywhere later in setup lands in the catch below
            // and is shown to the progress listener.
            this.tcpClient.Connect(ipServer, Conf.PORT_TCP_CALLBACK_CLIENT);
            Stream stream = tcpClient.GetStream();

            if (this.progressListener != null)
            {
                this.progressListener.onMessageUpdate(T.t("Transmission des informations de la plateforme"));
            }
            // Envoi nom plateforme    
            StreamUtils.sendInt(stream, 0, ClientUtils.getIdByPlateform()); // Plateforme start communication

            // Réception des informations du jeu
            if (this.progressListener != null)
            {
                this.progressListener.onMessageUpdate(T.t("Reception des informations du jeu"));
            }
            byte[] buffer = StreamUtils.receiveBytes(stream);
            // The buffer is captured by the lambda and used on the main thread while this thread
            // goes on to read the scene.
            postToMainThread(() => zennetoReceiver.onConnected(buffer));

            // Réception de la scène
            long sizeHeavyAssetBundle = StreamUtils.receiveLong(stream);
            Debug.Log("Taille de la scène compressée: " + sizeHeavyAssetBundle + " octets");

            if (this.progressListener != null)
            {
                this.progressListener.onMessageUpdate(T.t("Reception de la scène") + " ...");
            }

            byte[] scenebytesArray = StreamUtils.ReadBytes(stream, (long currentProgress, long maxProgress) =>
            {
                progressListener?.onProgressUpdate(currentProgress, maxProgress);
            });

            // The size received first covers the first part of the scene payload, and whatever
            // follows is the second part. A zero difference means a single compressed block; a
            // negative one leaves the bytes as received.
            long sizeTextureAssetBundle = (scenebytesArray?.Length ?? 0) - sizeHeavyAssetBundle;

            Debug.Log("Taille de l'assetbundle compressée: " + sizeTextureAssetBundle + " octets");

            if (scenebytesArray != null)
            {
                if (sizeTextureAssetBundle == 0)
                {
                    scenebytesArray = CompressionUtils.Decompress(scenebytesArray);
                }
                else if(sizeTextureAssetBundle > 0)
                {
                    if (sizeHeavyAssetBundle < 1)
                    {
                        throw new InvalidDataException("Taille de la scène invalide: " + sizeHeavyAssetBundle);
                    }
                    progressListener?.onMessageUpdate(T.t("Decompression des données de jeu") + " ...");
                    // Byte 0 names the algorithm of the first part, whose data fills bytes 1 to
                    // size-1. Byte size names the algorithm of the second part, whose data runs
                    // from size+1 to the end. With 1000 bytes and size 300, the first part is
                    // bytes 1-299 and the second is bytes 301-999 (699 bytes).
                    byte[] heavyBundleCompressed = new byte[sizeTextureAssetBundle - 1];
                    Array.Copy(scenebytesArray, sizeHeavyAssetBundle + 1, heavyBundleCompressed, 0, heavyBundleCompressed.Length);
                    byte[] decompressedHeavyAssetBundle = CompressionUtils.Decompress((CompressionUtils.Algorithm)scenebytesArray[sizeHeavyAssetBundle], heavyBundleCompressed);

                    Debug.Log("AssetBundle decompressé="+decompressedHeavyAssetBundle.Length+"octets");

                    progressListener?.onMessageUpdate(T.t("Decompression de la scène") + " ...");
                    // On le prend à partir de 1 octet lu précédemment
                    byte[] sceneBundleCompressed = new byte[sizeHeavyAssetBundle - 1];
                    Array.Copy(scenebytesArray, 1, sceneBundleCompressed, 0, sceneBundleCompressed.Length);
                    byte[] decompressedScene = CompressionUtils.Decompress((CompressionUtils.Algorithm)scenebytesArray[0], sceneBundleCompressed);

                    // The result puts the decompressed second part first, then the decompressed
                    // first part.
                    scenebytesArray = new byte[decompressedHeavyAssetBundle.Length + decompressedScene.Length];

                    Array.Copy(decompressedHeavyAssetBundle, 0, scenebytesArray, 0, decompressedHeavyAssetBundle.Length);
                    Array.Copy(decompressedScene, 0, scenebytesArray, decompressedHeavyAssetBundle.Length, decompressedScene.Length);

                    decompressedHeavyAssetBundle = null;
                    decompressedScene = null;
                }

                String infosScene = "";
                this.progressListener?.onMessageUpdate(T.t("Chargement de la scène"));
                // Blocks this worker thread until the main thread has tried to load the scene and
                // its callback has reported success and any details.
                Semaphore sceneSetupSemaphore = new Semaphore(0, 1);

                postToMainThread(() => zennetoReceiver.onInitalSceneReceived(scenebytesArray, (bool success, String infos) =>
                {
                        this.sceneParsed = success;
                        infosScene = infos;
                        sceneSetupSemaphore.TryRelease();
                }));

                sceneSetupSemaphore.Wait();
                if (sceneParsed)
                {
                    // Reply code to the server: 3 after a successful load, -2 followed by the
                    // details string on failure, and -1 when no scene bytes were read. Both
                    // failure paths end the thread without entering the update loop.
                    StreamUtils.sendInt(stream, 3);
                }
                else
                {
                    StreamUtils.sendInt(stream, -2);
                    StreamUtils.sendString(stream, infosScene);
                    return;
                }
            }
            else
            {
                StreamUtils.sendInt(stream, -1);
                return;
            }

            UnityEngine.Debug.Log("[NetworkInterfaceClient] Le client est prêt. Début de la boucle de rendu");

            this.updateSceneLoop();

        }
        catch (Exception e)
        {
            if (this.progressListener != null)
            {
                this.progressListener.onMessageUpdate(T.t("Erreur dans le chargement de la scène") + ": " + e.Message, true);
            }
            Debug.LogException(e, this);
        }
    }

    /// <summary>
    /// Runs on its own thread while the update loop runs. Every 100 ms it sends a short command
    /// code followed by the current rotation of ClientCameraVR.transformStatic to the server's UDP
    /// callback port.
    /// </summary>
    private void loopQuarternionCameraToServer()
    {
        IPEndPoint RemoteIpEndPoint = new IPEndPoint(IPAddress.Parse(this.ipServer), Conf.PORT_UDP_CALLBACK_CLIENT);
        using UdpClient udpClient = new UdpClient();
        udpClient.Connect(RemoteIpEndPoint);
        while (this.isUpdateLoopRunning)
        {
            List<byte> datas = new List<byte>();
            ByteUtils.encodeShort(datas, Conf.RECEIVER_SEND_QUATERNION);
            ByteUtils.quaternion(datas, ClientCameraVR.transformStatic.rotation);
            udpClient.Send(datas.ToArray(), datas.Count);
            System.Threading.Thread.Sleep(100);
        }
        udpClient.Close();
    }

    DateTime updateTime;
    DateTime fpsTime;
    int frameCount;

    // Je fais une bouble de mise à jour perso, car Update() ne peut attraper les exceptions
    // Utile aussi pour gérer les comportements de late-update
    private void updateSceneLoop()
    {
        updateTime = DateTime.Now;
        fpsTime = DateTime.Now;
        frameCount = 0;
        // Binds the update port and replaces the client the field started with; Stop closes this
        // socket, which breaks the blocking Receive below.
        this.udpClient = new UdpClient(Conf.PORT_UDP_UPDATE_SCENE);
        IPEndPoint RemoteIpEndPoint = new IPEndPoint(IPAddress.Any, Conf.PORT_UDP_UPDATE_SCENE);
        // Next expected packet number; it starts at 0 and advances once per datagram, including
        // after a caught exception.
        int currentRead = 0;
        this.isUpdateLoopRunning = true;

        // Both helper threads are started after the flag is set, so their loops run.
        new Thread(() => this.fixMissingPaquetsUDPByTCP()).Start();
        new Thread(() => this.loopQuarternionCameraToServer()).Start();
        
        while (this.isUpdateLoopRunning)
        {
            try
            {
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();
                // The time spent blocked here is the gap between datagrams; it feeds pingSum and
                // maxPingReseau for UpdateThreaded's statistics.
                byte[] datagram = udpClient.Receive(ref RemoteIpEndPoint);
                stopwatch.Stop();
                long ping = stopwatch.ElapsedMilliseconds;
                pingSum += ping;
                if(ping > maxPingReseau)
                {
                    maxPingReseau = ping;
                }
                ZENNETOPacket zennetoPacket = new ZENNETOPacket(datagram);
                        
                lock(mergedPacketsAfterMissed)
                {
                    // A jump marks the numbers in between as missing. With currentRead at 5 and
                    // packet 8 arriving, numbers 5, 6 and 7 are queued and a clone of 8 is stored.
                    // currentRead becomes 8, then 9 at the end of the pass, and the fixer thread
                    // is woken.
                    if (zennetoPacket.Number > currentRead)
                    {
                        lock (missingPacketsNumbers)
                        {
                            for (int i = currentRead; i < zennetoPacket.Number; i++)
                            {
                                missingPacketsNumbers.Add(i);
                            }
                        }
                        mergedPacketsAfterMissed.Add(zennetoPacket.clone());
                        currentRead = zennetoPacket.Number;
                        this.tcpCallbackSemaphore.TryRelease();

                    }
                    else if (mergedPacketsAfterMissed.Count > 0)
                    {
                        mergedPacketsAfterMissed[mergedPacketsAfterMissed.Count - 1] = mergedPacketsAfterMissed[mergedPacketsAfterMissed.Count - 1].more(zennetoPacket.clone());
                    }
                }

                // Every received packet is applied on the main thread, whether or not a gap was
                // found.
                postToMainThreadNoDelay(() => zennetoReceiver.applyUpdate(zennetoPacket));


            }
            catch(Exception e)
            {
                // An Interrupted socket error follows closing the socket in Stop and ends the
                // loop. Other errors are logged and reported to the server, and receiving goes on.
                if (e is SocketException && ((SocketException)e).SocketErrorCode == SocketError.Interrupted)
                {
                    return; // Interruption volontaire
                }
                Debug.LogException(e);
                sendToServer(Conf.RECEIVER_HAS_CRITICAL_ERROR, ByteUtils.encodeString("Erreur Client:" + e.ToString()));
            }
            currentRead++;
            nbPacketForFPS++;
        }

        udpClient.Close();
    }

    /**
     * Envoie un message au serveur
     */
    public void sendToServer(short typeCommunication, byte[] payload)
    {
        // On pourrait être dans un tot desit thread, donc on se restreind au lokc
        lock (_locker)
        {
            // The message is the short message type followed by the payload, written with
            // StreamUtils.sendBytes.
            List<byte> byteBuilder = new List<byte>();
            ByteUtils.encodeShort(byteBuilder, typeCommunication);
            byteBuilder.AddRange(payload);
            StreamUtils.sendBytes(tcpClient.GetStream(), byteBuilder);
        }
    }


    // Permet de gérer la perte de paquets éventuelle d'UDP en redemandant le paquet manquant
    public void fixMissingPaquetsUDPByTCP()
    {
        List<byte> builder = new List<byte>();
        while (this.isUpdateLoopRunning)
        {
            // Sleeps until a gap is signalled or Stop releases the semaphore; the flag check then
            // tells the two apart.
            tcpCallbackSemaphore.Wait();
            if (!this.isUpdateLoopRunning)
                break; // Permet de partir au Stop

            builder.Clear();
            lock (missingPacketsNumbers)
            {
                // The whole current missing list is sent each time, as consecutive integers.
                foreach (int i in missingPacketsNumbers)
                {
                    ByteUtils.integer(builder, i);
                }
            }

            // Envoi au serveur
            sendToServer(Conf.RECEIVER_NEED_RETRIEVE_PACKET, builder.ToArray());

            // On traite la réponse en récupérant autant de paquets qui ont été perdus
            byte[] paquetBytes = StreamUtils.receiveBytes(tcpClient.GetStream());
            // The reply is read on the same TCP stream as a run of entries, each an int size
            // followed by that many packet bytes. Parsing stops at the first size that is negative
            // or runs past the end.
            int globalOffest = 0;
            while (globalOffest < paquetBytes.Length)
            {
                // On prépare le prochain paquet
                int packetSize = ByteUtils.byteToInteger(paquetBytes, ref globalOffest);
                if (packetSize < 0 || globalOffest < 0 || packetSize > paquetBytes.Length - globalOffest)
                {
                    Debug.LogWarning("Taille de paquet invalide: " + packetSize);
                    break;
                }
                ZENNETOPacket currentPackage = new ZENNETOPacket(new List<byte>(paquetBytes).GetRange(globalOffest, packetSize).ToArray());
                // On fusionne avec les paquets des mergedPacketsAfterMissed qui sont supérieurs via la méthode less
                lock(mergedPacketsAfterMissed)
                {
                    // Each stored packet with a higher number is passed to the recovered packet's
                    // less. Stored packets at or below it are removed, and i steps back so the
                    // next entry is not skipped.
                    for (int i = 0; i < mergedPacketsAfterMissed.Count; i++)
                    {
                        if(currentPackage.Number < mergedPacketsAfterMissed[i].Number)
                        {
                            currentPackage.less(mergedPacketsAfterMissed[i]);
                        }
                        else
                        {
                            mergedPacketsAfterMissed.RemoveAt(i);
                            i--;
                        }
                    }
                }
                lock (missingPacketsNumbers)
                {
                    // The number is removed before the next entry is parsed, so a later request no
                    // longer asks for it.
                    missingPacketsNumbers.Remove(currentPackage.Number); // On doit la faire current car le while boucle trop vite
                }
                // On applique la mise à jour
                if(currentPackage.hasData())
                {
                    // Only recovered packets that still hold data after less are applied.
                    postToMainThreadNoDelay(() => zennetoReceiver.applyUpdate(currentPackage));
                }
    
                globalOffest += packetSize;
            }
        }
    }

    /*************** THREAD MIX ****************************/

    private static int FRAME_TO_COUNT = 60;
    int nbPacketForFPS = 0;
    float maxPingReseau = 0;
    float maxPingDisplay = 0;
    long pingSum = 0;

    /// <summary>
    /// Runs once per frame, and every 60 calls it logs and shows the rates for that window, then
    /// resets the counters. With 60 frames in 1.5 s, the shown FPS is 40. The network rate is the
    /// packets received in the window divided by the same seconds, and PING is pingSum divided by
    /// 60, not by the packet count.
    /// </summary>
    public override void UpdateThreaded()
    {
        frameCount++;
        if (frameCount % FRAME_TO_COUNT == 0)
        {
            // Measured from the start of the update loop, not from the last window.
            double elapsed = (DateTime.Now - updateTime).TotalSeconds;
            double elapsedFPS = (DateTime.Now - fpsTime).TotalSeconds;
            if (sceneParsed)
                Debug.Log("Time elapsed = " + elapsed + "s, " + frameCount + "F FPS COURANT = " + (FRAME_TO_COUNT / elapsedFPS) + " f/s FPS RESEAU=" + (nbPacketForFPS / elapsedFPS) + " nb actions=" + actions.Count + "  Max ping réseau="+ maxPingReseau + " Max ping display=" + maxPingDisplay);
            fpsTime = DateTime.Now;
            maxPingDisplay = 0;
            maxPingReseau = 0;
            nbPacketForFPS = 0;

            GameScreen.debug("FPS = " + (FRAME_TO_COUNT / elapsedFPS) + " f/s, PING = " + (pingSum / FRAME_TO_COUNT) + " ms");
            pingSum = 0;
        }
        // maxPingDisplay keeps the longest frame time of the window, in seconds.
        if(maxPingDisplay < UnityEngine.Time.deltaTime)
        {
            maxPingDisplay = UnityEngine.Time.deltaTime;
        }
       
    }

    /// <summary>
    /// Disabling the component runs the full Stop.
    /// </summary>
    private void OnDisable()
    {
        Stop();
    }

    public void Stop()
    {
        Debug.Log("NetworkInterfaceClient stop()");
        // The flag is cleared before the semaphore release and the socket closes, so each thread
        // that is woken or interrupted finds it cleared.
        this.isUpdateLoopRunning = false;
        this.tcpCallbackSemaphore.TryRelease();
        this.tcpClient.Close();
        if (this.udpClient != null)
        {
            this.udpClient.Close();
        }
        if (this.quaternionUDPclient != null)
        {
            this.quaternionUDPclient.Close();
        }

        // Removes this component once all network work has been told to end.
        Destroy(this);
    }

}
