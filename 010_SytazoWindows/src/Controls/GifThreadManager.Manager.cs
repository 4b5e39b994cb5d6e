using System.Threading;

namespace Sytazo.Windows.Controls
{
    /// <summary>
    /// 在一个后台线程上按各自的间隔执行动图的后台任务，避免每个动图各占一个线程。
    /// </summary>
    internal class GifThreadManager
    {
        private readonly List<BackgroundTask> _tasks = new();
        private Thread? _thread;

        public static GifThreadManager Default { get; } = new();

        public void AddBackgroundTask(BackgroundTask task)
        {
            lock (_tasks)
            {
                _tasks.Add(task);
                if (_thread is null)
                {
                    _thread = new Thread(Run) { IsBackground = true, Name = nameof(GifThreadManager) };
                    _thread.Start();
                }

                System.Threading.Monitor.Pulse(_tasks);
            }
        }

        public void RemoveBackgroundTask(BackgroundTask task)
        {
            lock (_tasks)
            {
                _tasks.Remove(task);
            }
        }

        private void Run()
        {
            while (true)
            {
                BackgroundTask? due;
                lock (_tasks)
                {
                    while (_tasks.Count == 0)
                    {
                        System.Threading.Monitor.Wait(_tasks);
                    }

                    var now = DateTime.Now;
                    due = _tasks.FirstOrDefault(x => now - x.LastStartTime >= x.DelayTime);
                    if (due is null)
                    {
                        var wait = _tasks.Min(x => x.LastStartTime + x.DelayTime - now);
                        System.Threading.Monitor.Wait(_tasks, wait);
                        continue;
                    }

                    due.LastStartTime = now;
                }

                due.Execute(this);
            }
        }
    }
}
