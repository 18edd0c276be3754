using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// What the engine and a new scene give each test: an empty scene and its own data folder.
public static class Scene
{
    public static readonly string sample = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/GameServer/sample");

    static Scene()
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "client-tests-" + Guid.NewGuid());
    }

    public static void reset()
    {
        Engine.Reset();
        foreach (FieldInfo field in typeof(ReceiverUtils).GetFields())
        {
            ((System.Collections.IDictionary)field.GetValue(null)).Clear();
        }
        typeof(ZENNETOHeadsetManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Application.platform = RuntimePlatform.Android;
        OVRPlugin.systemHeadset = OVRPlugin.SystemHeadset.None;
    }

    // Plays frames until the condition holds, or fails after the time given.
    public static void playUntil(Func<bool> condition, int timeoutMs = 10000)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(watch.ElapsedMilliseconds < timeoutMs, "condition not met in time");
            Engine.Frame(1f / 60f);
            Thread.Sleep(5);
        }
    }
}
