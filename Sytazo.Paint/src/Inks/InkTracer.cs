/*
 * Writes timestamped debug messages to a log tracer tagged "Ink". The tracer is built lazily on
 * first use. Calls to Trace are compiled in only when its conditional symbol is defined.
 */
using Sytazo.Diagnostics.Trace;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 笔迹跟踪
    /// </summary>
    internal static class InkTracer
    {
        public const string InkTag = "Ink";

        /// <summary>
        /// Lazy defers building the tracer until LogTracer is first read and then builds it once.
        /// </summary>
        private static readonly Lazy<ILogTracer> _logTracer = new Lazy<ILogTracer>(() => Tracer.BuildLogTracer(InkTag));

        public static ILogTracer LogTracer => _logTracer.Value;

        /// <summary>
        /// 追踪一些信息
        /// </summary>
        /// <param name="record"></param>
        /// <param name="name"></param>
        [Conditional("DEBUG_取消注释这句话调试笔迹")]
        public static void Trace(string record = "", [CallerMemberName] string name = "")
        {
            // 日志的时间方便分析时序
            var message = $"{DateTime.Now:hh:mm:ss} [{name}] {record}";
            // The hh format is a 12-hour clock, so 14:05:09 is logged as 02:05:09 with no AM/PM
            // marker.
            LogTracer.Debug(message);
        }
    }
}
