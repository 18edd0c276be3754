/*
 * Steps components through frames with Engine.Frame and Scene.playUntil, then checks what they
 * did: rotation over time, a fade in and out, frame counting, and work posted from a background
 * thread to the thread that runs the frames. Every test that builds objects first calls
 * Scene.reset.
 */
using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

public class BehaviourTests
{
    /// <summary>
    /// A quaternion q and its negative -q give the same rotation, so the absolute value of the dot
    /// product is compared, and near 1 means the same turn whatever the sign.
    /// </summary>
    private static void assertRotation(Quaternion expected, Quaternion actual)
    {
        float dot = Math.Abs(expected.x * actual.x + expected.y * actual.y + expected.z * actual.z + expected.w * actual.w);
        Assert.True(dot > 0.9999f, "expected " + expected + ", got " + actual);
    }

    [Fact]
    public void rotatorsTurnWithTime()
    {
        Scene.reset();
        UIRotator rotator = new GameObject().AddComponent<UIRotator>();
        rotator.roundsPerSecond = 0.25f;
        MilanoAnimations animations = new GameObject().AddComponent<MilanoAnimations>();
        animations.holoa = new GameObject();
        animations.holob = new GameObject();

        Engine.Frame(0.5f);
        Engine.Frame(0.5f);

        // 0.25 rounds per second is 90 degrees per second, turning clockwise about z, so the
        // expected angle is -90 times the elapsed time.
        assertRotation(Quaternion.Euler(0, 0, -90 * Time.time), rotator.transform.localRotation);
        assertRotation(Quaternion.Euler(0, 10, 0), animations.holoa.transform.localRotation);
        assertRotation(Quaternion.Euler(0, -10, 0), animations.holob.transform.localRotation);
    }

    [Fact]
    public void aPanelFadesInWhenEnabledAndOutBeforeItIsDeactivated()
    {
        Scene.reset();
        GameObject panel = new GameObject();
        CanvasGroup group = panel.AddComponent<CanvasGroup>();
        UIFadeOnActivation fade = panel.AddComponent<UIFadeOnActivation>();
        Assert.Equal(0, group.alpha);
        Engine.Frame(0.1f);
        // After one frame of 0.1 s the alpha is expected at 0.3, a rise of 3 per second, compared
        // to three decimals.
        Assert.Equal(0.3f, group.alpha, 3);
        Scene.playUntil(() => group.alpha == 1);

        fade.disablePanel();
        Scene.playUntil(() => !panel.activeSelf);
        Assert.Equal(0, group.alpha);
    }

    [Fact]
    public void fpsCounterLogsEverySixtyFrames()
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            FPSCounter counter = new FPSCounter();
            counter.Start();
            // The first 59 updates must log nothing and the 60th must log, so the counter reports
            // once every sixty calls.
            for (int i = 0; i < 59; i++) counter.UpdateFPS();
            Assert.DoesNotContain("FPS GRAPHIQUE", log.ToString());
            counter.UpdateFPS();
            Assert.Contains("60F FPS GRAPHIQUE", log.ToString());
        }
        finally
        {
            Console.SetOut(console);
        }
    }

    private class Worker : ThreadedMonoBehavior
    {
        public int threadOfAction;
        public bool finished;
        /// <summary>
        /// Records which thread runs the posted action, so the assertion below can check that it
        /// ran on the test's thread, which is the thread stepping the frames.
        /// </summary>
        public override void ThreadFunction() => postToMainThread(() => threadOfAction = Thread.CurrentThread.ManagedThreadId);
        public override void OnFinished() => finished = true;
    }

    [Fact]
    public void threadWorkIsPostedToTheMainThread()
    {
        Scene.reset();
        Worker worker = new GameObject().AddComponent<Worker>();
        worker.StartThread();
        worker.StartCoroutine(worker.WaitFor());

        Scene.playUntil(() => worker.finished && worker.threadOfAction != 0);
        Assert.Equal(Thread.CurrentThread.ManagedThreadId, worker.threadOfAction);
        Assert.Throws<Exception>(() => worker.StartThread());
    }

    private class Flood : ThreadedMonoBehavior
    {
        public const int COUNT = 500000;
        public int run;
        public override void ThreadFunction()
        {
            // Posts 500000 actions from the worker thread while frames run, so posting and
            // draining overlap, and every action must still be counted.
            for (int i = 0; i < COUNT; i++) postToMainThread(() => run++);
        }
    }

    [Fact]
    public void actionsPostedWhileTheMainThreadRunsThemAreAllRun()
    {
        Scene.reset();
        Flood flood = new GameObject().AddComponent<Flood>();
        flood.StartThread();
        // Les frames s'enchaînent sans pause, pendant que le thread poste
        System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
        while (!flood.isDone && watch.ElapsedMilliseconds < 10000) Engine.Frame();
        // This frame runs actions posted after the last frame of the loop; the ten-second cap on
        // the loop keeps the test from hanging if isDone stays false.
        Engine.Frame();
        Assert.Equal(Flood.COUNT, flood.run);
    }
}
