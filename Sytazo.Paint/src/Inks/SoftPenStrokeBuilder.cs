/*
 * Builds the pressure profile of a soft-pen stroke one point at a time. A new point enters at a
 * tenth of its pressure, and on each later add the up to eight points before the newest are
 * stepped back toward their own pressure. As a result, only the newest points carry reduced
 * pressure. SoftPenDynamicInk reads the stroke after every point.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Inks
{
    public class SoftPenStrokeBuilder
    {
        public Stroke BuildingStroke { get; private set; }

        public const int RearPointCount = 8;

        const float InitialPressureFactor = 0.5f;
        
        public StylusPoint AddPoint(StylusPoint stylusPoint)
        {
            if (BuildingStroke is null)
            {
                BuildingStroke = CreateStroke(stylusPoint);
            }

            // Ratio(9) is 10, so a point with pressure p is stored as p/10. On its k-th later add
            // it is multiplied by Ratio(10-k)/Ratio(9-k), leaving it at p/Ratio(9-k): p/6, p/5,
            // p/2.9, p/2.3, p/1.8, p/1.5, p/1.25, and then p after 8 adds, unless the cap of 1
            // cuts in.
            stylusPoint.PressureFactor /= Ratio(RearPointCount + 1);
            // The loop stops while the index is still at least 1, so the seed point at index 0 is
            // never rescaled.
            for (int i = 1; i <= RearPointCount && BuildingStroke.StylusPoints.Count - i >= 1; i++)
            {
                // StylusPoint is a struct, so each point is read out, changed, and written back
                // through the indexer.
                var newPoint = BuildingStroke.StylusPoints[^i];
                var newPressure = newPoint.PressureFactor / Ratio(RearPointCount + 1 - i) * Ratio(RearPointCount + 2 - i);
                newPoint.PressureFactor = Math.Min(newPressure, 1);
                BuildingStroke.StylusPoints[^i] = newPoint;
            }

            BuildingStroke.StylusPoints.Add(stylusPoint);
            return stylusPoint;
        }

        public Color StrokeColor { get; set; }

        public double StrokeThickness { get; set; }

        public DrawingAttributes DrawingAttributes { get; set; }

        private Stroke CreateStroke(StylusPoint point)
        {
            // On the first call, the stroke is seeded at the incoming point's position with
            // pressure 0.5, and that point is then added after it at the same spot.
            var newPoint = new StylusPoint(point.X, point.Y, InitialPressureFactor);
            var spc = new StylusPointCollection();
            spc.Add(newPoint);
            return new Stroke(spc, DrawingAttributes);
        }

        public bool FitToCurve { get; set; }

        private float Ratio(int level)
        {
            return level switch
            {
                1 => 1,
                2 => 1.25f,
                3 => 1.5f,
                4 => 1.8f,
                5 => 2.3f,
                6 => 2.9f,
                9 => 10,
                _ => level - 2
            };
        }
    }

    [Obsolete("此类只能在 DEBUG 下调用")]
    public static class DebugPrintStrokePoint
    {
        public static void Write(Stroke stroke)
        {
            Write(stroke.StylusPoints);
        }

        /// <summary>
        /// Formats each point's X, Y and pressure as a line of C# source text that recreates the
        /// collection.
        /// </summary>
        public static void Write(StylusPointCollection spc)
        {
            var sb = new StringBuilder();
            sb.Append("            StylusPointCollection spc;\r\n            spc = new StylusPointCollection();");
            foreach (var point in spc)
            {
                sb.Append($"spc.Add(new StylusPoint({point.X}, {point.Y}, {point.PressureFactor}f));\r\n");
            }
        }
    }
}
