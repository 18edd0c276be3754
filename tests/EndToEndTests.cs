/*
 * Starts a GameServer on the local machine from Scene.sample, connects clients to it and steps
 * frames until the received scene shows on objects, lights, materials and the camera. The first
 * test then applies a kick order and waits until the client component is gone and VR is off. The
 * second test connects a client that has no GameScreen. The third test hands the receiver a scene
 * that has been cut short.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.XR;
using Xunit;
using ZENNETO.Models;

public class EndToEndTests
{
    [Fact]
    public void clientFindsTheServerLoadsTheSceneAndFollowsTheGame()
    {
        Scene.reset();
        StringWriter serverLog = new StringWriter();
        GameServer server = new GameServer("demo", Scene.sample, serverLog);
        server.Start();
        try
        {
            // The scene gets the server's address and the games API URL on the same host at
            // GameServer.HTTP_PORT.
            GameScreen screen = Example.buildScene("127.0.0.1", "http://127.0.0.1:" + GameServer.HTTP_PORT + "/api/games/");
            // The camera is turned away from identity, so the wait below, which needs w back at 1,
            // shows that the session set the rotation again.
            ClientCameraVR.transformStatic.localRotation = Quaternion.Euler(0, 90, 0);
            List<string> messages = new List<string>();
            Scene.playUntil(() =>
            {
                // Every change of the message text is recorded, so passing states such as loading
                // can still be checked after the wait.
                if (messages.LastOrDefault() != screen.messageText.text) messages.Add(screen.messageText.text);
                return ReceiverUtils.lights.ContainsKey(1) && ReceiverUtils.lights[1].intensity == 2.5f
                    && ReceiverUtils.materials[2].GetFloat("_Glossiness") == 0.8f
                    && ClientCameraVR.transformStatic.localRotation.w == 1;
            });
            // A second wait follows because the position can arrive after the lights and materials
            // that the first wait checks.
            Scene.playUntil(() => ReceiverUtils.gameobjects[1].transform.localPosition.z == 3);

            Assert.Equal(new Vector3(1, 2, 3), ReceiverUtils.gameobjects[1].transform.localPosition);
            Assert.Equal(new Color(1, 0.5f, 0, 1), ReceiverUtils.lights[1].color);
            Assert.Equal("Retrouvé", ReceiverUtils.textMeshes[3].text);
            Assert.Equal(new Color(0, 0, 1, 1), ReceiverUtils.materials[2].GetColor("_Color"));
            Assert.Equal(5f, ReceiverUtils.particuleSystems[4].main.duration);
            Assert.Equal(90f, ClientCameraVR.cameraZENNETO.fieldOfView);
            Assert.Equal(50, ZENNETO.Core.InterpolatorManager.interpolationTime);
            Assert.True(XRSettings.enabled);
            Assert.Equal("Cardboard", XRSettings.loadedDeviceName);
            Assert.Contains(T.t("Chargement de la scène"), messages);
            Assert.Contains("Réponse du client : 3", serverLog.ToString());
            Assert.Contains("Paquets renvoyés : 2", serverLog.ToString());

            // Le jeu expulse le client : il est arrêté et la VR déchargée
            NetworkInterfaceClient client = screen.GetComponent<NetworkInterfaceClient>();
            ZENNETOPacket kick = new ZENNETOPacket();
            kick.AddOrder(new ZENNETO.Models.Order(ZENNETO.Params.Order.KICK_ALL_CLIENTS));
            // The kick order is applied straight to the receiver instead of coming from the
            // server.
            client.ZennetoReceiver.applyUpdate(kick);
            Scene.playUntil(() => screen.GetComponent<NetworkInterfaceClient>() == null);
            // One more frame runs before the message and the XR state are read, after the
            // component has been removed.
            Engine.Frame();
            Assert.Equal(T.t("Vous avez été déconnecté par le jeu"), screen.messageText.text);
            Assert.False(XRSettings.enabled);
        }
        finally
        {
            // Kept in finally so the server is stopped even when an assertion fails.
            Engine.Reset();
            server.Stop();
        }
    }

    [Fact]
    public void aClientWithoutProgressListenerLoadsTheScene()
    {
        Scene.reset();
        StringWriter serverLog = new StringWriter();
        GameServer server = new GameServer("demo", Scene.sample, serverLog);
        server.Start();
        try
        {
            new GameObject().AddComponent<Camera>().gameObject.AddComponent<ClientCameraVR>();
            new GameObject().AddComponent<ZENNETOHeadsetManager>();
            NetworkInterfaceClient client = new GameObject().AddComponent<NetworkInterfaceClient>();
            client.IpServer = "127.0.0.1";
            // A receiver built with null has no progress listener, which is the case this test
            // covers.
            client.ZennetoReceiver = new ZENNETOReceiver(null);
            client.StartConnection();
            Scene.playUntil(() => serverLog.ToString().Contains("Réponse du client"));
            Assert.Contains("Réponse du client : 3", serverLog.ToString());
        }
        finally
        {
            Engine.Reset();
            server.Stop();
        }
    }

    [Fact]
    public void aCutSceneIsReportedAsFailed()
    {
        Scene.reset();
        byte[] scene = File.ReadAllBytes(Path.Combine(Scene.sample, "scene"));
        bool? loaded = null;
        string infos = null;
        // Dropping the last three bytes gives a scene that is cut short, and the callback must
        // report failure with a message that is not empty.
        new ZENNETOReceiver(null).onInitalSceneReceived(scene.Take(scene.Length - 3).ToArray(), (success, text) =>
        {
            loaded = success;
            infos = text;
        });
        Assert.False(loaded);
        Assert.False(string.IsNullOrEmpty(infos));
    }
}
