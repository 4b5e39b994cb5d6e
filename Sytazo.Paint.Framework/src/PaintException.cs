/*
 * Defines the framework's exception base and an aggregate exception that carries several failures,
 * plus helpers that run a batch of actions or a per-item action and turn failures into exceptions.
 * ForEachWithPaintException is the core. It runs every item and collects each failure with the
 * item that caused it. A single failure is rethrown unchanged, and several are wrapped in
 * PaintAggregateException with a message naming the item types. The DoActionsWithException
 * overloads feed a list of actions through it. InvokeThrowException queues a rethrow on a
 * dispatcher, falling back to the calling thread's one, so the failure surfaces later on that
 * dispatcher's thread instead of in the caller.
 */
using Sytazo.Diagnostics.Annotations;
using Sytazo.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Windows.Threading;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Abstract, so only derived types such as PaintAggregateException are thrown.
    /// </summary>
    public abstract class PaintException : Exception
    {
        protected PaintException()
        { }

        protected PaintException(string message) : base(message)
        { }

        protected PaintException(string message, Exception innerException)
            : base(message, innerException)
        { }
    }

    public class PaintAggregateException : PaintException
    {
        private readonly Exception[] _innerExceptions;

        public Exception[] InnerExceptions { get { return _innerExceptions; } }

        /// <summary>
        /// A sequence that is already an array is used as is; any other sequence is copied into one
        /// before the private constructor runs.
        /// </summary>
        public PaintAggregateException([NotNull] string message, [NotNull] IEnumerable<Exception> innerExceptions)
            : this(message, innerExceptions as Exception[] ?? innerExceptions.ToArray())
        {
            if (message == null) { throw new ArgumentNullException(nameof(message)); }
            if (innerExceptions == null) { throw new ArgumentNullException(nameof(innerExceptions)); }
        }

        public PaintAggregateException([NotNull] string message, [NotNull] Exception innerException, [NotNull] params Exception[] innerExceptions)
            : base(message, innerException)
        {
            if (message == null) { throw new ArgumentNullException(nameof(message)); }
            if (innerException == null) { throw new ArgumentNullException(nameof(innerException)); }
            if (innerExceptions == null) { throw new ArgumentNullException(nameof(innerExceptions)); }

            // The array holds the single exception first and then the params ones in order, so one
            // plus two extras gives a length of three. The base InnerException stays only the
            // first one.
            this._innerExceptions = new Exception[innerExceptions.Length + 1];
            InnerExceptions[0] = innerException;
            innerExceptions.ForEach((e, i) => InnerExceptions[i + 1] = e);
        }

        /// <summary>
        /// Here InnerException is an AggregateException built over the same array, so both views
        /// list the same failures.
        /// </summary>
        private PaintAggregateException([NotNull] string message, [NotNull] params Exception[] innerExceptions)
            : base(message, new AggregateException(innerExceptions))
        {
            if (message == null) { throw new ArgumentNullException(nameof(message)); }
            if (innerExceptions == null) { throw new ArgumentNullException(nameof(innerExceptions)); }

            this._innerExceptions = innerExceptions;
        }

        public override string ToString()
        {
            // Appends every inner exception's full text after the base text, with blank lines
            // between. The heading reads "is" for one and "are" for more.
            return base.ToString()
                + Environment.NewLine
                + Environment.NewLine
                + "The inner exception" + (InnerExceptions.Length > 1 ? "s are" : " is") + ":"
                + Environment.NewLine
                + Environment.NewLine
                + string.Join(
                    Environment.NewLine + Environment.NewLine,
                    InnerExceptions.Select(e => e.ToString()));
        }
    }

    public static class PaintAggregateExceptionBuilder
    {
        #region 封线 ===============================================================

        /// <summary>
        /// 接收若干个Action，并执行，在执行过程中，如果有异常，包装后抛出。
        /// </summary>
        /// <param name="action"></param>
        /// <param name="actions"></param>
        [System.Diagnostics.DebuggerStepThrough]
        public static void DoActionsWithException([NotNull] Action action, params Action[] actions)
        {
            if (action == null) { throw new ArgumentNullException(nameof(action)); }

            // The required first action guarantees at least one item. Actions then run in order,
            // and all of them run even if earlier ones throw.
            new[] { action }
                .Concat(actions)
                .ForEachWithPaintException(a => a());
        }

        [System.Diagnostics.DebuggerStepThrough]
        public static void DoActionsWithException([NotNull] string message, [NotNull] Action action, params Action[] actions)
        {
            if (message == null) { throw new ArgumentNullException(nameof(message)); }
            if (action == null) { throw new ArgumentNullException(nameof(action)); }

            new[] { action }
                .Concat(actions)
                .ForEachWithPaintException(a => a(), message);
        }

        /// <summary>
        /// 在ForEach过程中，收集所有的异常信息。
        /// 抛出的异常类似PaintAggregateException
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <param name="action"></param>
        /// <param name="exceptionMessage"></param>
        [System.Diagnostics.DebuggerStepThrough]
        public static void ForEachWithPaintException<T>(this IEnumerable<T> source, Action<T> action, string exceptionMessage = null)
        {
            var exceptions = (List<KeyValuePair<T, Exception>>)null;

            foreach (var value in source)
            {
                try
                {
                    action(value);
                }
                catch (Exception exception)
                {
                    // The list is only allocated on the first failure.
                    exceptions = exceptions ?? new List<KeyValuePair<T, Exception>>();
                    // Each failure is paired with the item that caused it, in the order the items
                    // were visited.
                    exceptions.Add(new KeyValuePair<T, Exception>(value, exception));
                }
            }

            if (exceptions != null)
            {
                // One failure is rethrown through ExceptionDispatchInfo, so callers see the
                // original exception type with its stack trace rather than a wrapper.
                if (exceptions.Count == 1)
                {
                    //为了保留stackTrace
                    ExceptionDispatchInfo.Capture(exceptions.Single().Value).Throw();
                }
                // The source list names the runtime type of each failed item. For the action
                // overloads these items are delegates, so the names are delegate types; a null
                // item contributes an empty name.
                var paintOperationsFailedMessage = new[]
                {
                    string.IsNullOrEmpty(exceptionMessage)
                        ? "Critical exception" + (exceptions.Count > 1 ? "s are" : " is") + " occurred during paint operations."
                        : exceptionMessage,
                    Environment.NewLine,
                    "The source" + (exceptions.Count > 1 ? "s are" : " is"),
                    ": ",
                    string.Join(", ", exceptions.Select(p => p.Key?.GetType().FullName)),
                    "."
                };

                // Reached only with two or more failures, since a single one was already rethrown
                // above.
                throw new PaintAggregateException(string.Concat(paintOperationsFailedMessage), exceptions.Select(p => p.Value));
            }
        }

        /// <summary>
        /// 在Dispatcher上异步抛出异常，并保留原始的堆栈信息。
        /// dispatcher为空时使用当前线程的Dispatcher。
        /// </summary>
        /// <param name="dispatcher"></param>
        /// <param name="ex"></param>
        [System.Diagnostics.DebuggerStepThrough]
        internal static void InvokeThrowException(Dispatcher dispatcher, Exception ex)
        {
            (dispatcher ?? Dispatcher.CurrentDispatcher).BeginInvoke(new Action(() => { ExceptionDispatchInfo.Capture(ex).Throw(); }));
        }

        #endregion
    }
}
