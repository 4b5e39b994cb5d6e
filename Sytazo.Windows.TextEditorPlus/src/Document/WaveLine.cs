/*
 * Builds a frozen StreamGeometry for a horizontal wavy line. DrawWaveLine walks from the start X
 * to the end X in half-wavelength steps and adds one quadratic Bézier per step. Each control point
 * flips above and below the start Y. WaveHeight and WaveLength set the shape, and BorderThickness
 * is only held here for whoever strokes the geometry.
 */
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Windows.TextEditorPlus.Document
{
    /// <summary>
    /// 波浪线
    /// </summary>
    public class WaveLine
    {
        /// <summary>
        /// 波峰到波谷的高度
        /// </summary>
        public double WaveHeight { get; set; }

        /// <summary>
        /// 一个完整波的长度
        /// </summary>
        public double WaveLength { get; set; }

        /// <summary>
        /// 线宽
        /// </summary>
        public double BorderThickness { get; set; }

        /// <summary>
        /// 从起点到终点画水平的波浪线，每半个波长用一段二次贝塞尔曲线
        /// </summary>
        public Geometry DrawWaveLine(Point startPoint, Point endPoint)
        {
            var geometry = new StreamGeometry();
            var halfLength = WaveLength / 2;
            using (var context = geometry.Open())
            {
                context.BeginFigure(startPoint, false, false);
                // A zero or negative WaveLength would never advance x, so it falls back to one
                // straight segment to the end point.
                if (halfLength > 0)
                {
                    // The first half-wave bends toward smaller Y, which is upward in WPF
                    // coordinates.
                    var direction = -1;
                    for (var x = startPoint.X; x < endPoint.X; x += halfLength)
                    {
                        // The last step is clipped to the end point. For example, WaveLength 4
                        // from x=0 to x=5 gives segments 0–2, 2–4 and 4–5.
                        var nextX = x + halfLength < endPoint.X ? x + halfLength : endPoint.X;
                        // A quadratic curve reaches half its control-point offset, so each
                        // half-wave peaks at WaveHeight/2 and the crest-to-trough distance comes
                        // out as WaveHeight. Every point uses startPoint.Y, so endPoint.Y is
                        // ignored.
                        var control = new Point((x + nextX) / 2, startPoint.Y + direction * WaveHeight);
                        context.QuadraticBezierTo(control, new Point(nextX, startPoint.Y), true, true);
                        direction = -direction;
                    }
                }
                else
                {
                    context.LineTo(endPoint, true, true);
                }
            }

            // Freezing makes the geometry read-only and lets it be used across threads.
            geometry.Freeze();
            return geometry;
        }
    }
}
