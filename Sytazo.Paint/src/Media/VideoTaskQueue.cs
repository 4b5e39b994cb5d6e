/*
 * Runs queued actions one at a time, in order, on a single background thread. The thread starts
 * when the shared instance is first created. An exception from an action is logged, and the next
 * action still runs.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using Sytazo.IO;

namespace Sytazo.Paint.Media;

/// <summary>
/// 为Paint的AV系统提供统一的任务队列
/// </summary>
internal class VideoTaskQueue
{
    private readonly BlockingCollection<Action> _tasks;

    private static VideoTaskQueue? _instance;

    private VideoTaskQueue()
    {
        _tasks = new BlockingCollection<Action>();
        Start();
    }

    public static VideoTaskQueue Instance => _instance ??= new VideoTaskQueue();

    private void Start()
    {
        new Thread(() =>
        {
            // Nothing calls CompleteAdding, so this loop keeps waiting for items; IsBackground
            // stops the thread from keeping the process alive.
            foreach(var task in _tasks.GetConsumingEnumerable())
            {
                try
                {
                    task.Invoke();
                }
                catch(Exception e)
                {
                    Log.Error(e);
                }
            }
        })
        { IsBackground = true }.Start();
    }

    /// <summary>
    /// 新增任务
    /// </summary>
    public void Enqueue(Action item)
    {
        // The collection is unbounded, so TryAdd does not wait for space.
        _tasks.TryAdd(item);
    }
}
