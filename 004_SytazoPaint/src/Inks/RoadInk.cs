/*
 * Element that shows a RoadStrokeBase by wrapping it in a private renderer set as its Child, and
 * saves itself as stylus points plus a stroke type. Assigning InnerStroke replaces the renderer.
 * StrokeType is stored, and when loading it picks which stroke class to rebuild. The full
 * constructor clips to the element's Bounds, while SetSaveInfo parses the clip from saved text.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Serialization;
using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint.Inks
{
    [Transform(PermittedTransforms.RenderTransform)]
    public class RoadInk : Element, ISavable<RoadInkSaveInfo>
    {
        private RoadStrokeBase _innerStroke;

        private InkType _strokeType;

        public RoadStrokeBase InnerStroke
        {
            get { return _innerStroke; }
            set
            {
                // Reassigning the same instance keeps the existing renderer.
                if (_innerStroke == value)
                {
                    return;
                }

                _innerStroke = value;
                Child = new RoadInkRenderer(value);
            }
        }

        public InkType StrokeType
        {
            get { return _strokeType; }
            set
            {
                if (Equals(_strokeType, value))
                {
                    return;
                }

                _strokeType = value;
            }
        }

        [UsedImplicitly]
        public RoadInk()
        {
            // Leaves InnerStroke null until SetSaveInfo or the setter assigns one.
            IsErasable = true;
        }

        public RoadInk(RoadStrokeBase innerStroke, InkType strokeType)
        {
            InnerStroke = innerStroke;
            IsErasable = true;
            StrokeType = strokeType;

            var geo = new PathGeometry();
            // Clips to the element's Bounds rectangle as it is at construction.
            geo.AddGeometry(new RectangleGeometry(Bounds));
            ClipGeometry = geo;
        }

        public RoadInkSaveInfo GetSaveInfo()
        {
            return new RoadInkSaveInfo
            {
                Points = (StylusPointArray)InnerStroke.StylusPoints,
                StrokeType = StrokeType,
            };
        }

        public void SetSaveInfo(RoadInkSaveInfo saveInfo)
        {
            StrokeType = saveInfo.StrokeType;

            // Railway and River map to their own stroke classes; any other type value loads as
            // GreatwallStroke.
            switch (StrokeType)
            {
                case InkType.Railway:
                    InnerStroke = new RailwayStroke((StylusPointCollection)saveInfo.Points);
                    break;

                case InkType.River:
                    InnerStroke = new RiverStroke((StylusPointCollection)saveInfo.Points);
                    break;

                default:
                    InnerStroke = new GreatwallStroke((StylusPointCollection)saveInfo.Points);
                    break;
            }

            var geo = new PathGeometry();
            // Geometry.Parse throws on malformed text, so loading needs a valid clip string.
            geo.AddGeometry(Geometry.Parse(saveInfo.ClipGeometry));
            ClipGeometry = geo;
        }

        private class RoadInkRenderer : UIElement
        {

            private RoadStrokeBase _innerStorke;

            public RoadInkRenderer([NotNull]RoadStrokeBase innerStorke)
            {
                _innerStorke = innerStorke;
            }

            protected override void OnRender(DrawingContext dc)
            {
                // The static RiverStroke.IsDirectionInit flag is cleared before every draw of any
                // RoadInk.
                RiverStroke.IsDirectionInit = false;
                _innerStorke.Draw(dc);
            }

            protected override Size MeasureCore(Size availableSize)
            {
                // Layout size is the stroke's bounds size, whatever space is available.
                return _innerStorke.GetBounds().Size;
            }
        }
    }
}
