/*
 * Holds the process-wide ITracerListener that receives trace output, starting with the shared
 * ConsoleTracer, plus a cache of reporter objects keyed by type.
 */
using System;
using System.Collections.Generic;

namespace Sytazo.Diagnostics.Trace
{
    /// <summary>
    /// 跟踪侦听器代理类。
    /// </summary>
    public static class TraceListener
    {
        private static readonly Dictionary<Type, ITracerReporter> _tracerReporters = new Dictionary<Type, ITracerReporter>();
        private static ITracerListener _instance = ConsoleTracer.Instance;

        public static ITracerListener Instance
        {
            get { return _instance; }
            set
            {
                // An outgoing listener implementing INotifyTracer is told of its replacement
                // before the swap; the setter takes no lock.
                if (_instance is INotifyTracer)
                {
                    ((INotifyTracer)_instance).Changing(value);
                }
                _instance = value;
            }
        }

        public static ITracerReporter GetTracerReporters<T>()
            where T : ITracerReporter, new()
        {
            // The lock makes lookup and creation one step, so each reporter type is built at most
            // once and every caller gets that instance.
            lock (_tracerReporters)
            {
                if (_tracerReporters.ContainsKey(typeof(T)))
                {
                    return _tracerReporters[typeof(T)];
                }

                _tracerReporters[typeof(T)] = new T();
                return _tracerReporters[typeof(T)];
            }
        }
    }
}
