/*
 * Tests DispatcherRequiring, DispatcherTask and DispatcherAsyncOperation on a real WPF dispatcher.
 * RunOnDispatcher starts an STA thread, queues the test body on that thread's dispatcher and pumps
 * a frame until the body calls exit or a timer stops it. It then shuts the dispatcher down. An
 * exception thrown by the body is kept and rethrown on the test thread, so xUnit reports it as the
 * test's failure.
 */
using System;
using System.Threading;
using System.Windows.Threading;
using Sytazo.Windows.Threading;
using Xunit;

namespace Sytazo.Windows.Tests
{
    public class DispatcherTests
    {
        /// <summary>
        /// Runs <paramref name="body"/> on a new dispatcher thread and pumps it until the body calls the exit action.
        /// </summary>
        private static void RunOnDispatcher(Action<Action> body)
        {
            // Written on the dispatcher thread and read only after Join has returned.
            Exception error = null;
            var thread = new Thread(() =>
            {
                var frame = new DispatcherFrame();
                // The body is queued rather than called, so it runs inside the pumped frame, where
                // the callbacks it schedules with BeginInvoke can also run.
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    try
                    {
                        body(() => frame.Continue = false);
                    }
                    catch (Exception e)
                    {
                        error = e;
                        // Ends the frame on failure, so the thread exits at once instead of
                        // waiting for the timeout.
                        frame.Continue = false;
                    }
                }));
                var dispatcher = Dispatcher.CurrentDispatcher;
                // After 10000 ms, queues a stop at Send priority, so a body that never calls exit
                // still lets the thread finish before the 20-second Join below gives up.
                var timeout = new Timer(_ => dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() => frame.Continue = false)), null, 10000, Timeout.Infinite);
                Dispatcher.PushFrame(frame);
                timeout.Dispose();
                Dispatcher.CurrentDispatcher.InvokeShutdown();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // A thread still running after 20 seconds fails the test instead of blocking the run.
            Assert.True(thread.Join(TimeSpan.FromSeconds(20)));
            if (error != null)
            {
                throw error;
            }
        }

        [Fact]
        public void RequiringRunsOnceForManyRequests()
        {
            var runs = 0;
            RunOnDispatcher(exit =>
            {
                var requiring = new DispatcherRequiring(() => runs++, DispatcherPriority.Background);
                requiring.Require();
                requiring.Require();
                requiring.Require();
                // Require only schedules the action at Background priority, so nothing has run
                // while the body still holds the dispatcher.
                Assert.Equal(0, runs);
                // ContextIdle is lower than Background, so the three earlier requests have already
                // produced one run when this callback runs. The fourth Require then schedules a
                // second run, and exit is queued behind it at ContextIdle, giving 2 in all.
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
                {
                    requiring.Require();
                    Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.ContextIdle, exit);
                }));
            });

            Assert.Equal(2, runs);
        }

        [Fact]
        public void RestartDelaysTheTaskAndStopCancelsIt()
        {
            var ran = 0;
            var stoppedRan = false;
            bool startedBeforeRun = false;
            RunOnDispatcher(exit =>
            {
                var task = new DispatcherTask(50, () =>
                {
                    ran++;
                    exit();
                });
                // Started and stopped at once, so its action must never run.
                var stopped = DispatcherTask.Start(20, () => stoppedRan = true);
                stopped.Stop();
                // The second Restart reschedules the same task. HasStarted is read straight after
                // it, and the task's action calls exit, so one run ends the frame and ran is 1.
                task.Restart();
                task.Restart();
                startedBeforeRun = task.HasStarted;
            });

            Assert.True(startedBeforeRun);
            Assert.Equal(1, ran);
            Assert.False(stoppedRan);
        }

        [Fact]
        public void AsyncOperationWaitsWhileTheDispatcherKeepsRunning()
        {
            Exception reported = new InvalidOperationException("failed");
            Exception thrown = null;
            RunOnDispatcher(exit =>
            {
                var operation = DispatcherAsyncOperation.Create(out var report);
                // The report is queued rather than called, so it can only happen if GetResult
                // keeps the dispatcher pumping while it waits. GetResult must then rethrow the
                // same exception object, as Assert.Same checks.
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => report(reported)));
                thrown = Assert.Throws<InvalidOperationException>(() => operation.GetResult());
                exit();
            });

            Assert.Same(reported, thrown);
        }
    }
}
