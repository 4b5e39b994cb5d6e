/*
 * Defines work items that pair a name and an action with a delay and a last start time, plus a
 * variant that runs its action and then asks the passed GifThreadManager to remove it.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;

namespace Sytazo.Windows.Controls
{
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Unicode)]
    internal class BackgroundTask
    {
        public BackgroundTask(string name, Action action, TimeSpan delayTime)
        {
            Name = name;
            Action = action;
            DelayTime = delayTime;
            // Seeded with the local time at construction; the setter lets callers update it later.
            LastStartTime = DateTime.Now;
        }

        public string Name { get; }

        private Action Action { get; }

        public virtual void Execute(GifThreadManager gifThreadManager)
        {
            Action.Invoke();
        }

        public TimeSpan DelayTime { get; set; }

        public DateTime LastStartTime { get; set; }
    }

    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Unicode)]
    internal class ExecuteOnceBackgroundTask : BackgroundTask
    {
        public ExecuteOnceBackgroundTask(string name, Action action) : base(name, action, TimeSpan.Zero)
        {
        }

        public override void Execute(GifThreadManager gifThreadManager)
        {
            base.Execute(gifThreadManager);
            // Removal follows the action, so if the action throws, RemoveBackgroundTask is not
            // reached.
            gifThreadManager.RemoveBackgroundTask(this);
        }
    }
}
