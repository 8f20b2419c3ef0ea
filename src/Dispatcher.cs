using System;
using System.Collections;
using System.Collections.Generic;
using CalviNor;

/// <summary>
/// Runs work on the frame loop: callbacks from other threads (store, cloud, sign-in) queue an
/// action or a coroutine here, and the next Update runs it on the main thread, in queue order.
/// </summary>
public class Dispatcher : Singleton<Dispatcher>
{
    private readonly Queue<Action> queue = new Queue<Action>();

    public void Enqueue(Action action)
    {
        lock (queue)
        {
            queue.Enqueue(action);
        }
    }

    public void Enqueue(IEnumerator routine)
    {
        Enqueue(() => StartCoroutine(routine));
    }

    private void Update()
    {
        while (true)
        {
            Action action;
            lock (queue)
            {
                if (queue.Count == 0)
                {
                    return;
                }
                action = queue.Dequeue();
            }
            action();
        }
    }
}
