/*
 * Forwards an eraser-size message to the slide's tracer under "EraserSize" at most once per 100
 * seconds. The static timestamp is shared by all slides and is updated even when no tracer is set.
 */
using System;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 上报橡皮大小埋点，100 秒内最多上报一次
    /// </summary>
    internal static class EraserSizeTracer
    {
        private static DateTime LastUploadTime { get; set; }

        public static void Trace(Slide slide, string message)
        {
            var now = DateTime.Now;
            if ((now - LastUploadTime).TotalSeconds <= 100.0)
            {
                return;
            }

            LastUploadTime = now;
            slide.GetSettings<TraceSettings>().Tracer?.Trace("EraserSize", message);
        }
    }
}
