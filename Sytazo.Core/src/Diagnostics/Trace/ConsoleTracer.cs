/*
 * Formats trace events as plain text and hands each finished string to
 * System.Diagnostics.Trace.WriteLine, so where the text ends up depends on the listeners
 * registered with that class. One shared instance is reached through Instance. Each of the three
 * Trace overloads validates its input, builds text in its own StringBuilder and appends tags
 * through TagToString. The type holds no instance fields, so concurrent calls share no mutable
 * state.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Sytazo.Diagnostics.Trace
{
    internal class ConsoleTracer : ITracerListener, ITracer
    {
        private ConsoleTracer()
        {
        }

        internal static ConsoleTracer Instance
        {
            get { return TracerLazy.Value; }
        }
        
        /// <summary>
        /// PublicationOnly lets racing first reads each run the factory, but only one result is
        /// stored and returned to every later caller.
        /// </summary>
        private static readonly Lazy<ConsoleTracer> TracerLazy = new Lazy<ConsoleTracer>(() =>
        {
            return new ConsoleTracer();
            
        }, System.Threading.LazyThreadSafetyMode.PublicationOnly);

        /// <summary>
        /// 跟踪事件
        /// </summary>
        /// <param name="eventId">事件ID</param>
        /// <param name="eventValue">事件值</param>
        /// <param name="tag">归类用的标签</param>
        public void Trace(string eventId, string eventValue = null, params string[] tag)
        {
            // Whitespace-only ids are rejected too, as ArgumentNullException. A null eventValue
            // appends nothing, so Trace("Start", null, "a", "b") writes "Start  [a,b]" with two
            // spaces.
            if (string.IsNullOrWhiteSpace(eventId))
            {
                throw new ArgumentNullException(nameof(eventId));
            }

            StringBuilder trace = new StringBuilder();
            trace.Append(eventId);
            trace.Append(" ");
            trace.Append(eventValue);
            trace.Append(" ");
            TagToString(tag, trace);

            System.Diagnostics.Trace.WriteLine(trace.ToString());
        }

        /// <summary>
        /// 跟踪事件
        /// </summary>
        /// <param name="eventId">事件ID</param>
        /// <param name="eventParams">事件参数</param>
        /// <param name="tag">归类用的标签</param>
        public void Trace(string eventId, IEnumerable<KeyValuePair<string, string>> eventParams, params string[] tag)
        {
            if (string.IsNullOrWhiteSpace(eventId))
            {
                throw new ArgumentNullException(nameof(eventId));
            }
            if (eventParams == null)
            {
                throw new ArgumentNullException(nameof(eventParams));
            }

            StringBuilder trace = new StringBuilder();

            // The text opens with an empty line, then the id on its own line, then tags, then one
            // Key:Value line per pair; e.g. id Load, tag io and pair (ms, 12) give the lines "",
            // "Load", "[io]", "ms:12".
            trace.AppendLine();
            trace.AppendLine(eventId);

            TagToString(tag, trace);

            trace.AppendLine();
            foreach (var param in eventParams)
            {
                trace.Append(param.Key);
                trace.Append(":");
                trace.Append(param.Value);
                trace.AppendLine();
            }
            System.Diagnostics.Trace.WriteLine(trace.ToString());
        }

        /// <summary>
        /// 跟踪异常
        /// </summary>
        /// <param name="exception">异常类</param>
        /// <param name="type">类型</param>
        /// <param name="tag">归类用的标签</param>
        public void Trace(Exception exception, string type = null, params string[] tag)
        {
            if (exception == null)
            {
                throw new ArgumentNullException(nameof(exception));
            }

            StringBuilder trace = new StringBuilder();

            // The module line appears only for a non-empty type; tags and the full exception text,
            // including its stack trace, follow in every case.
            if (!string.IsNullOrEmpty(type))
            {
                trace.Append("模块:");
                trace.Append(type);
                trace.AppendLine("发生异常");
            }

            TagToString(tag, trace);

            trace.AppendLine();
            trace.AppendLine(exception.ToString());

            System.Diagnostics.Trace.WriteLine(trace.ToString());
        }

        private static void TagToString(string[] tag, StringBuilder str)
        {
            // Null or empty tag arrays add nothing, so no empty brackets are written.
            if (tag == null || tag.Length == 0)
            {
                return;
            }
            str.Append("[");
            str.Append(string.Join(",", tag));
            str.Append("]");
        }
    }
}
