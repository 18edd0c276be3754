/*
 * The host's part of the client, what the engine and the scene would do: builds the scene's
 * objects, sets where discovery sends and the games API's address, then plays frames until it is
 * stopped. The message Text is printed whenever it changes.
 * Usage: Example [ipBroadcast] [games API URL]
 */
using System;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using ZENNETO.Core;

public static class Example
{
    public static void Main(string[] args)
    {
        GameScreen gameScreen = buildScene(args.Length > 0 ? args[0] : "127.0.0.1", args.Length > 1 ? args[1] : "http://127.0.0.1:47080/api/games/");
        string shown = null;
        while (true)
        {
            Engine.Frame(1f / 60f);
            if (gameScreen.messageText.text != shown)
            {
                shown = gameScreen.messageText.text;
                Console.WriteLine("[Écran] " + shown);
            }
            Thread.Sleep(16);
        }
    }

    public static GameScreen buildScene(string ipBroadcast, string url)
    {
        Localisation.URL = url;
        GameObject camera = new GameObject("Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<ClientCameraVR>();
        GameObject root = new GameObject("GameScreen");
        root.AddComponent<ZENNETOHeadsetManager>();
        root.AddComponent<InterpolatorManager>();
        GameScreen gameScreen = root.AddComponent<GameScreen>();
        gameScreen.ipBroadcast = ipBroadcast;
        gameScreen.messageText = new GameObject("Message").AddComponent<Text>();
        gameScreen.debugText = new GameObject("Debug").AddComponent<Text>();
        return gameScreen;
    }
}
