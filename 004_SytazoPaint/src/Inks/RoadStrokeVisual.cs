/*
 * Wraps one road stroke in a DrawingVisual; a stroke of the configured type is created on the
 * first Add and extended on later ones.
 */
using System;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Input;

namespace Sytazo.Paint.Inks
{
    public class RoadStrokeVisual : DrawingVisual
    {
        private readonly Type _type;
        
        public Stroke Stroke;

        public RoadStrokeVisual(MagicStrokeInfo strokeInfo)
        {
            _type = strokeInfo.Type;
        }

        public int PointCount => Stroke?.StylusPoints.Count ?? 0;
        
        public void Add(StylusPoint point)
        {
            if (Stroke == null)
            {
                var pointCollection = new StylusPointCollection { point };

                // The type must be a Stroke with a constructor taking a StylusPointCollection.
                Stroke = (Stroke)Activator.CreateInstance(_type, pointCollection);
            }
            else
            {
                Stroke.StylusPoints.Add(point);
            }
        }

        /// <summary>
        /// Needs at least one prior Add. RenderOpen replaces the visual's previous content, so the
        /// whole stroke is drawn again each time.
        /// </summary>
        public void Redraw()
        {
            using (var dc = RenderOpen())
            {
                Stroke.Draw(dc);
            }
        }
    }
}
