/*
 * Converts between sequences of point collections and WPF strokes in both directions, with one
 * stroke for each point collection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;

namespace Sytazo.Paint.Shell
{
    public static class PointsToStrokesConverter
    {
        public static StrokeCollection ConvertTo(IEnumerable<PointCollection> pointsEnumerable)
        {
            StrokeCollection strokes = new StrokeCollection();
            // Each point collection becomes one stroke; an empty collection makes the Stroke
            // constructor throw.
            foreach (var stroke in pointsEnumerable.Select(points => new Stroke(new StylusPointCollection(points))))
            {
                strokes.Add(stroke);
            }
            return strokes;
        }

        public static IEnumerable<PointCollection> ConvertBack(StrokeCollection strokes)
        {
            // The explicit cast keeps only X and Y, so pressure is lost; ToArray fixes the result
            // at the time of the call.
            return strokes.Select(stroke => new PointCollection((Point[])stroke.StylusPoints)).ToArray();
        }
    }
}
