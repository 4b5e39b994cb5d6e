/*
 * Declares the tracing contracts. ITracer records an event by id, with either an optional value or
 * key/value parameters, or it records an exception; every call can carry optional tags.
 * ITracerListener is the ITracer kind that TraceListener.Instance accepts. A listener that also
 * implements INotifyTracer learns through Changing which listener will replace it. ILogTracer adds
 * a level and enabled debug tags for filtering, plus methods named after each level.
 */
using System;
using System.Collections.Generic;

namespace Sytazo.Diagnostics.Trace
{
    /// <summary>
    /// 跟踪器：记录事件与异常。
    /// </summary>
    public interface ITracer
    {
        /// <summary>
        /// 跟踪事件
        /// </summary>
        void Trace(string eventId, string eventValue = null, params string[] tag);

        /// <summary>
        /// 跟踪带参数的事件
        /// </summary>
        void Trace(string eventId, IEnumerable<KeyValuePair<string, string>> eventParams, params string[] tag);

        /// <summary>
        /// 跟踪异常
        /// </summary>
        void Trace(Exception exception, string type = null, params string[] tag);
    }

    /// <summary>
    /// 跟踪侦听器，可设为 <see cref="TraceListener.Instance"/>。
    /// </summary>
    public interface ITracerListener : ITracer
    {
    }

    /// <summary>
    /// 被 <see cref="TraceListener.Instance"/> 替换之前得到通知的侦听器。
    /// </summary>
    public interface INotifyTracer
    {
        /// <summary>
        /// 当前侦听器即将被 <paramref name="newListener"/> 替换。
        /// </summary>
        void Changing(ITracerListener newListener);
    }

    /// <summary>
    /// 由 <see cref="TraceListener.GetTracerReporters{T}"/> 按类型创建并复用的报告器。
    /// </summary>
    public interface ITracerReporter
    {
    }

    /// <summary>
    /// 日志输出级别，数值越大输出越多。
    /// </summary>
    public enum TraceLevel
    {
        /// <summary>
        /// The levels are distinct powers of two, so each has its own bit, and their values rise
        /// from Error to Debug.
        /// </summary>
        Error = 1,
        Warning = 2,
        Info = 4,
        Debug = 8,
    }

    /// <summary>
    /// 按级别与调试标签过滤的日志跟踪器。
    /// </summary>
    public interface ILogTracer : ITracer
    {
        TraceLevel TraceLevel { get; set; }

        DebugTags EnabledDebugTags { get; set; }

        IReadOnlyCollection<string> TracerTags { get; }

        ILogTracer BuildLogTracer(params string[] tags);

        void Debug(string message, params string[] tags);

        /// <summary>
        /// The Func&lt;string&gt; overloads take a delegate instead of a finished message, and the
        /// implementation decides when or whether to invoke it.
        /// </summary>
        void Debug(Func<string> getMessage, params string[] tags);

        void Info(string message, params string[] tags);

        void Info(Func<string> getMessage, params string[] tags);

        void Warning(string message, params string[] tags);

        void Warning(Func<string> messageFactory, params string[] tags);

        /// <summary>
        /// Warning and Error also accept an exception directly, while Info and Debug take only
        /// text.
        /// </summary>
        void Warning(Exception exception, params string[] tags);

        void Error(string message, params string[] tags);

        void Error(Exception exception, params string[] tags);
    }
}
