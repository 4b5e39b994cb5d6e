/*
 * Gives a board a tracer tagged "Paint"; Tracer starts as the same log tracer but can be replaced
 * independently of LogTracer.
 */
using Sytazo.Diagnostics.Trace;

namespace Sytazo.Paint.Framework.Settings
{
    public class TraceSettings : BoardSettings
    {
        public TraceSettings()
        {
            LogTracer = Sytazo.Diagnostics.Trace.Tracer.BuildLogTracer(TracerTag);
            Tracer = LogTracer;
        }

        public ITracer Tracer { get; set; }
        public ILogTracer LogTracer { get; set; }

        public const string TracerTag = "Paint";
    }
}
