/*
 * Runs a series of actions or per-item operations without letting one failure stop the rest, then
 * reports the failures. ForEachWithPaintException does the work for both DoActionsWithException
 * overloads. It pairs each exception with the item that caused it, rethrows a lone exception with
 * its original stack trace, and wraps two or more in a PaintAggregateException.
 * InvokeThrowException instead queues a rethrow on a dispatcher, so the exception surfaces later
 * on that dispatcher's thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Windows.Threading;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint
{
    /// <summary>
    /// 依次执行多个操作，并将其中发生的异常聚合后抛出。
    /// </summary>
    public static class PaintAggregateExceptionBuilder
    {
        /// <summary>
        /// 依次执行所有操作，全部执行完毕后再抛出其中发生的异常。
        /// </summary>
        [DebuggerStepThrough]
        public static void DoActionsWithException([NotNull] Action action, params Action[] actions)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            // The required action runs first, then the params actions in order. A null entry among
            // them fails with a NullReferenceException, which is collected like any other
            // exception.
            new[] { action }.Concat(actions).ForEachWithPaintException(a => a(), null);
        }

        /// <summary>
        /// 依次执行所有操作，全部执行完毕后再抛出其中发生的异常，并附带指定的异常信息。
        /// </summary>
        [DebuggerStepThrough]
        public static void DoActionsWithException([NotNull] string message, [NotNull] Action action, params Action[] actions)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            new[] { action }.Concat(actions).ForEachWithPaintException(a => a(), message);
        }

        /// <summary>
        /// 对集合中的每一项执行操作。只有一个异常时原样重新抛出；多个异常时聚合为 <see cref="PaintAggregateException"/> 抛出。
        /// </summary>
        [DebuggerStepThrough]
        internal static void ForEachWithPaintException<T>(this IEnumerable<T> source, Action<T> action, string exceptionMessage = null)
        {
            List<KeyValuePair<T, Exception>> exceptions = null;
            // Only the action call is guarded, so an exception raised while enumerating the source
            // itself propagates immediately.
            foreach (var item in source)
            {
                try
                {
                    action(item);
                }
                catch (Exception ex)
                {
                    exceptions = exceptions ?? new List<KeyValuePair<T, Exception>>();
                    exceptions.Add(new KeyValuePair<T, Exception>(item, ex));
                }
            }

            if (exceptions == null)
            {
                return;
            }

            if (exceptions.Count == 1)
            {
                // ExceptionDispatchInfo keeps the original stack trace instead of restarting it at
                // this frame.
                ExceptionDispatchInfo.Capture(exceptions.Single().Value).Throw();
                return;
            }

            var plural = exceptions.Count > 1 ? "s are" : " is";
            var header = string.IsNullOrEmpty(exceptionMessage)
                ? $"Critical exception{plural} occurred during paint operations."
                : exceptionMessage;
            // Lists the runtime type of each failing item. Two failing processors of types A and B
            // give "The sources are: A, B."; for actions each name is the delegate type, and a
            // null item adds an empty name.
            var message = $"{header}{Environment.NewLine}"
                          + $"The source{plural}: "
                          + $"{string.Join(", ", exceptions.Select(p => p.Key?.GetType().FullName))}.";
            throw new PaintAggregateException(message, exceptions.Select(p => p.Value).ToList());
        }

        /// <summary>
        /// 在指定的调度器（为空时使用当前调度器）上异步重新抛出异常。
        /// </summary>
        [DebuggerStepThrough]
        internal static void InvokeThrowException(Dispatcher dispatcher, Exception ex)
        {
            (dispatcher ?? Dispatcher.CurrentDispatcher).BeginInvoke(new Action(() =>
            {
                // Thrown on the dispatcher's thread when the queued work runs, outside the
                // caller's stack. A null dispatcher means the calling thread's current dispatcher.
                ExceptionDispatchInfo.Capture(ex).Throw();
            }));
        }
    }
}
