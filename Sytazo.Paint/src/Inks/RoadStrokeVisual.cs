/*
 * Holds one growing stroke for a piece of live road ink and renders it into this visual. The
 * stroke is created by reflection on the first Add, with a scale argument only for RoadStrokeBase
 * types. Redraw needs at least one Add before it is called.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Ink;
using System.Windows.Media;

namespace Sytazo.Paint.Inks
{
    public class RoadStrokeVisual : DrawingVisual
    {
        private readonly Type type;
        private readonly double scale;
        public Stroke Stroke;

        public RoadStrokeVisual(MagicStrokeInfo strokeInfo)
        {
            type = strokeInfo.Type;
            scale = strokeInfo.Scale;
        }

        /// <summary>
        /// Zero before the first Add.
        /// </summary>
        public int PointCount => Stroke?.StylusPoints.Count ?? 0;

        public void Add(StylusPoint point)
        {
            if (Stroke == null)
            {
                var stylusCollection = new StylusPointCollection { point };
                if (typeof(RoadStrokeBase).IsAssignableFrom(type))
                {
                    Stroke = (Stroke)Activator.CreateInstance(type, stylusCollection, scale);
                }
                else
                {
                    Stroke = (Stroke)Activator.CreateInstance(type, stylusCollection);
                }
            }
            else
            {
                Stroke.StylusPoints.Add(point);
            }
        }

        public void Redraw()
        {
            // RenderOpen replaces all previous content, so each Redraw renders every point of the
            // stroke again.
            using (var ctx = RenderOpen())
            {
                Stroke.Draw(ctx);
            }
        }
    }
}
