using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs work queued from any thread on the main thread, in the next Update of this component.
/// </summary>
public class MainThreadTask : MonoBehaviour
{
    static readonly Queue<Action> s_tasks = new Queue<Action>();

    public static void RunAsync(Action action)
    {
        lock (s_tasks)
        {
            s_tasks.Enqueue(action);
        }
    }

    void Update()
    {
        while (true)
        {
            Action action;
            lock (s_tasks)
            {
                if (s_tasks.Count == 0)
                    return;
                action = s_tasks.Dequeue();
            }
            action();
        }
    }
}
