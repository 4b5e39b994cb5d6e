using System;
using System.Collections.Concurrent;
using System.Threading;
using Sytazo.IPC.Network;

namespace Sytazo.IPC
{
    /// <summary>
    /// 任务队列处理器 - 用于在独立线程中按顺序处理任务
    /// 保证消息的顺序性，避免事件回调被复杂化
    /// </summary>
    internal class QueueWorker
    {
        /// <summary>
        /// Each entry pairs a message with the action that will run on it on the worker thread.
        /// </summary>
        private readonly BlockingCollection<Tuple<Message, Action<Message>>> _queue;

        /// <summary>
        /// 构造函数 - 初始化队列处理器并启动后台处理线程
        /// </summary>
        public QueueWorker()
        {
            // One consumer thread reads this unbounded queue, so actions run one at a time in the
            // order they were inserted.
            _queue = new BlockingCollection<Tuple<Message, Action<Message>>>();

            // 启动专用处理线程
            new Thread(() =>
            {
                // 持续消费队列中的任务
                foreach (var item in _queue.GetConsumingEnumerable())
                {
                    // Items already queued are still taken off but skipped while IsWorking is
                    // false, so clearing it discards pending work rather than pausing it.
                    if (IsWorking)
                    {
                        // Any exception from an action is swallowed so one failing item cannot end
                        // the only consumer thread and stall every later item.
                        try
                        {
                            // 执行任务，捕获异常避免线程退出
                            item.Item2(item.Item1);
                        }
                        catch (Exception)
                        {
                            // 静默处理异常，确保处理线程持续运行
                        }
                    }
                }
            })
            {
                IsBackground = true  // 设置为后台线程，不阻止应用程序退出
            }.Start();
            
            // 标记为工作状态
            IsWorking = true;
        }

        /// <summary>
        /// 获取或设置队列工作状态
        /// </summary>
        public bool IsWorking { get; set; }

        /// <summary>
        /// 将工作项插入队列
        /// </summary>
        /// <param name="message">要处理的消息</param>
        /// <param name="action">对消息的处理操作</param>
        /// <exception cref="ArgumentNullException">当 message 或 action 为空时抛出</exception>
        public void InsertWorkItem(Message message, Action<Message> action)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            
            // While not working, new items are dropped silently instead of queued.
            if (!IsWorking)
            {
                return;
            }
            
            // 将任务插入队列供后台线程处理
            _queue.TryAdd(new Tuple<Message, Action<Message>>(message, action));
        }
    }
}
