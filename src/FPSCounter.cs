/*
 * Counts frames and, on every 60th call to UpdateFPS, logs the time since Start and the average
 * frame rate over the last 60 frames. Start must run first to set both reference times.
 */
using UnityEngine;
using System;

public class FPSCounter
{
    private int FRAME_TO_COUNT = 60;

    private int frameCount;
    private DateTime updateTime;
    private DateTime fpsTime;

    public void Start()
    {
        frameCount = 0;
        updateTime = System.DateTime.Now;
        fpsTime = System.DateTime.Now;
    }

    public void UpdateFPS()
    {
        frameCount++;

        if (frameCount % FRAME_TO_COUNT == 0)
        {
            Debug.Log(Time.deltaTime);
            double elapsedTime = (System.DateTime.Now - updateTime).TotalSeconds;
            double fpsTimeElapsed = (System.DateTime.Now - fpsTime).TotalSeconds;
            // For example, 60 frames over 1.5 s since the last report gives 40 f/s.
            Debug.Log("Time elapsed = " + elapsedTime + "s, " + frameCount + "F FPS GRAPHIQUE = " + FRAME_TO_COUNT / fpsTimeElapsed + " f/s");
            fpsTime = System.DateTime.Now;
        }
    }
}
