/*
 * Holds BackgroundTask objects in a list guarded by a lock on the list itself.
 */
namespace Sytazo.Windows.Controls
{
    /// <summary>
    /// 动图的后台任务的管理器。
    /// </summary>
    internal class GifThreadManager
    {
        private readonly List<BackgroundTask> _tasks = new();

        public void RemoveBackgroundTask(BackgroundTask task)
        {
            lock (_tasks)
            {
                // Removing an absent task changes nothing.
                _tasks.Remove(task);
            }
        }
    }
}
