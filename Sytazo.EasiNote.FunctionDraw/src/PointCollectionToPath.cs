/*
 * Turns sampled points into WPF Path objects by building path-markup text: the point after a break
 * starts a new figure with M, and other points extend it with L. Coordinates are multiplied by
 * scaleX and scaleY. Points are handled in chunks of 5000, each parsed into its own Path, and each
 * new chunk restarts at the last point of the previous one, so neighbouring paths meet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows;
using System.Globalization;
using System.Threading;

namespace Sytazo.EasiNote.FunctionDraw
{
    public static class PointCollectionToPath
    {
        public static List<Path> PointToPath(IList<MathPoint> points, double scaleX, double scaleY)
        {
            Path path = new Path();
            StringBuilder sb = new StringBuilder();
            sb.Append("M");
            // points must not be empty, because index 0 is read unconditionally. The first point
            // always opens with M; when it is a break, the next real point opens with M too.
            MathPoint point = new MathPoint(points[0].X * scaleX, points[0].Y * scaleY);
            sb.Append(point);
            bool isNewPath = points[0].IsBreak;
            List<Path> paths = new List<Path>();

            int pointRangeCount = 5000;

            int count = 0;

            do
            {
                // Chunk c covers indices c*5000+1 through (c+1)*5000. With 12000 points that gives
                // 1–5000, 5001–10000 and 10001–11999.
                for (int i = count * pointRangeCount + 1; i < points.Count && i <= (count + 1) * pointRangeCount; i++)
                {
                    if (points[i].IsBreak)
                    {
                        isNewPath = true;
                        continue;
                    }
                    if (isNewPath)
                    {
                        isNewPath = false;
                        sb.Append("M");
                    }
                    else
                    {
                        sb.Append("L");
                    }
                    point = new MathPoint(points[i].X * scaleX, points[i].Y * scaleY);
                    sb.Append(point);
                }
                path.Data = Geometry.Parse(string.Format(CultureInfo.InvariantCulture, "{0}", sb));
                paths.Add(path);
                count++;
                // Pauses the calling thread for 10 ms after each chunk.
                Thread.Sleep(10);
                // Stops once the chunks reach the end: with 12000 points, count becomes 3 and
                // 15000 ≥ 12000.
                if (count * pointRangeCount >= points.Count)
                {
                    break;
                }
                else
                {
                    path = new Path();
                    sb = new StringBuilder();
                    sb.Append("M");
                    // The new chunk opens with M at index count*5000, the point the previous chunk
                    // ended on, and inherits whether that point was a break.
                    point = new MathPoint(points[count * pointRangeCount].X * scaleX, points[count * pointRangeCount].Y * scaleY);
                    sb.Append(point);
                    isNewPath = points[count * pointRangeCount].IsBreak;
                }
            } while (count <= points.Count / pointRangeCount);

            return paths;
        }
    }
}
