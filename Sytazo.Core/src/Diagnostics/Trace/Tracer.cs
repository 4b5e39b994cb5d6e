/*
 * Offers static logging entry points that all delegate to one root LogTracer created in the static
 * constructor. That root writes through a private OutputTracer which looks up
 * TraceListener.Instance on every call, so replacing the listener redirects output from the root
 * and from every tracer built from it. Reading or setting TraceLevel and EnabledDebugTags here
 * acts on the root only.
 */
using System;
using System.Collections.Generic;
using Sytazo.ComponentModel;

namespace Sytazo.Diagnostics.Trace
{
    /// <summary>
    /// 跟踪代理类。
    /// </summary>
    public static class Tracer
    {
        static Tracer()
        {
            // The starting level is Error, raised to Info when DebuggingProperties.IsDebug is
            // true.
            TraceLevel initialTraceLevel = TraceLevel.Error;
            if (DebuggingProperties.IsDebug)
            {
                initialTraceLevel = TraceLevel.Info;
            }

            // Own tags are an empty array rather than null because LogTracer merges tag arrays by
            // reading each one's Length; an empty DebugTags enables every debug tag.
            LogTracer = new LogTracer(
                new OutputTracer(),
                new string[0],
                initialTraceLevel,
                new DebugTags()
            );
        }
        private static ILogTracer LogTracer { get; }

        private class OutputTracer : ITracer
        {
            /// <summary>
            /// Read on each access rather than stored, so a later assignment to
            /// TraceListener.Instance takes effect at once.
            /// </summary>
            private static ITracer TracerListener => Diagnostics.Trace.TraceListener.Instance;

            public void Trace(string eventId, string eventValue = null, params string[] tag)
            {
                TracerListener.Trace(eventId, eventValue, tag);
            }

            public void Trace(string eventId, IEnumerable<KeyValuePair<string, string>> eventParams, params string[] tag)
            {
                TracerListener.Trace(eventId, eventParams, tag);
            }

            public void Trace(Exception exception, string type = null, params string[] tag)
            {
                TracerListener.Trace(exception, type, tag);
            }
        }

        public static DebugTags EnabledDebugTags
        { 
            get { return LogTracer.EnabledDebugTags; }
            set { LogTracer.EnabledDebugTags = value; }
        }

        public static TraceLevel TraceLevel 
        {
            get { return LogTracer.TraceLevel; }
            set { LogTracer.TraceLevel = value; }
        }

        /// <summary>
        /// Tracers built here start from the root's current level and DebugTags; changing the
        /// properties above afterwards affects only the root.
        /// </summary>
        public static ILogTracer BuildLogTracer(params string[] tags)
        {
            return LogTracer.BuildLogTracer(tags);
        }

        public static void Debug(string message, params string[] tags)
        {
            LogTracer.Debug(message, tags);
        }

        public static void Debug(Func<string> getMessage, params string[] tags)
        {
            LogTracer.Debug(getMessage, tags);
        }

        public static void Error(string message, params string[] tags)
        {
            LogTracer.Error(message, tags);
        }

        public static void Error(Exception exception, params string[] tags)
        {
            LogTracer.Error(exception, tags);
        }

        public static void Info(string message, params string[] tags)
        {
            LogTracer.Info(message, tags);
        }

        public static void Info(Func<string> getMessage, params string[] tags)
        {
            LogTracer.Info(getMessage, tags);
        }

        public static void Warning(string message, params string[] tags)
        {
            LogTracer.Warning(message, tags);
        }

        public static void Warning(Func<string> getMessage, params string[] tags)
        {
            LogTracer.Warning(getMessage, tags);
        }

        public static void Warning(Exception exception, params string[] tags)
        {
            LogTracer.Warning(exception, tags);
        }
    }
}
