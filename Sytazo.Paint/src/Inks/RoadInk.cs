/*
 * Shows a road-like stroke (railway, river or the default wall style) through a single private
 * child renderer and allows only translation, scaling and ratio-preserving flipping. It is saved
 * as its points plus the road type. Restoring picks the stroke class from that type and rebuilds
 * the clip from a geometry string in the save info.
 */
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Inks.Storage;
using Sytazo.Storage;
using Sytazo.Storage.Standard;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Geometry = System.Windows.Media.Geometry;
using Size = System.Windows.Size;

namespace Sytazo.Paint.Inks
{
    [Transform(PermittedTransforms.TranslateAndScale | PermittedTransforms.FlippingWithRatio)]
    public class RoadInk : Element, ISavable<RoadInkSaveInfo>, IInk, IPermittedTransform
    {
        /// <summary>
        /// Null until assigned; the getter suppresses the null warning, so reading it too early
        /// returns null.
        /// </summary>
        private RoadStrokeBase? _innerStroke;
        private InkType _strokeType;

        public RoadStrokeBase InnerStroke
        {
            get => _innerStroke!;
            set
            {
                // Assigning the same instance keeps the existing renderer; any other value
                // replaces the single child with a new renderer for it.
                if (_innerStroke == value)
                {
                    return;
                }

                _innerStroke = value;
                Children.Clear();
                Children.Add(new RoadInkRenderer(value));
            }
        }

        public InkType StrokeType
        {
            get => _strokeType;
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
            // InnerStroke stays unset here until SetSaveInfo assigns it.
            IsErasable = true;
        }

        public RoadInk(RoadStrokeBase innerStroke, InkType strokeType)
        {
            InnerStroke = innerStroke;
            IsErasable = true;
            StrokeType = strokeType;
            // The clip is built once from Bounds at construction and does not follow later size
            // changes.
            var pathGeometry = new PathGeometry();
            pathGeometry.AddGeometry(new RectangleGeometry(Bounds));
            base.ClipGeometry = pathGeometry;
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
            switch (StrokeType)
            {
                case InkType.Railway:
                    InnerStroke = new RailwayStroke((StylusPointCollection) saveInfo.Points, 1);
                    break;
                case InkType.River:
                    InnerStroke = new RiverStroke((StylusPointCollection) saveInfo.Points, 1);
                    break;
                // Every type other than Railway and River falls back to GreatwallStroke.
                default:
                    InnerStroke = new GreatwallStroke((StylusPointCollection) saveInfo.Points, 1);
                    break;
            }

            var pathGeometry = new PathGeometry();
            // Geometry.Parse throws if the saved string is not valid path markup.
            pathGeometry.AddGeometry(Geometry.Parse(saveInfo.ClipGeometry));
            base.ClipGeometry = pathGeometry;
        }

        Framework.PermittedTransforms IPermittedTransform.PermittedTransform => PermittedTransforms.TranslateAndScale | PermittedTransforms.FlippingWithRatio;

        private class RoadInkRenderer : FrameworkElement
        {
            private readonly RoadStrokeBase _innerStroke;
            public RoadInkRenderer([NotNull] RoadStrokeBase innerStroke)
            {
                _innerStroke = innerStroke;
            }

            protected override void OnRender(DrawingContext dc)
            {
                // This static flag is shared by all RiverStroke instances and is reset before
                // every draw, whatever the road type is.
                RiverStroke.IsDirectionInit = false;
                _innerStroke.Draw(dc);
            }

            protected override Size MeasureOverride(Size availableSize)
            {
                // The desired size is always the stroke's bounds, whatever space is offered.
                return _innerStroke.GetBounds().Size;
            }
        }
    }
}
