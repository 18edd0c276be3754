/*
 * Runs ThreadFunction on a background thread and lets that thread queue actions that Update then
 * runs on Unity's main thread. isDone turns true when ThreadFunction returns, and the WaitFor
 * coroutine polls waitThread each frame and calls OnFinished once it sees that. StartThread may be
 * called only once per instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System;


public class ThreadedMonoBehavior : MonoBehaviour
{

    [HideInInspector]
    protected readonly Queue<System.Action> actions = new Queue<Action>();


    private Thread thread;
    private bool started;

    public bool isDone { get; set; }

    public void StartThread()
    {
        if (started)
        {
            throw new System.Exception("ThreadedMonoBehavior already started");
        }

        this.isDone = false;
        thread = new Thread(Run);
        thread.Start();
        Debug.Log("Thread started");
        started = true;
    }

    public bool isStarted()
    {
        return started;
    }

    void Update()
    {
        UpdateThreaded();
        lock (actions)
        {
            // Actions run while the lock is held, so a worker that posts in the meantime blocks
            // until the whole queue has drained.
            while (actions.Count > 0)
            {
                Action a = actions.Dequeue();
                a();
            }
        }
    }

    public virtual void Abort()
    {
        if (thread != null)
        {
            thread.Abort();
        }
    }
    
    public void postToMainThreadNoDelay(Action a)
    {
        lock (actions)
        {
            actions.Enqueue(a);
        }
    }
    
    public void postToMainThread(Action a)
    {
        lock (actions)
        {
            actions.Enqueue(a);
        }
    }

    public virtual void UpdateThreaded()
    {
    }

    public virtual void ThreadFunction()
    {
    }

    public virtual void OnFinished()
    {
    }

    public virtual bool waitThread()
    {
        if (isDone)
        {
            OnFinished();
            return true;
        }
        return false;
    }



    public IEnumerator WaitFor()
    {
        while (!waitThread()) yield return null;
    }


    void Run()
    {
        ThreadFunction();
        isDone = true;
    }
}
