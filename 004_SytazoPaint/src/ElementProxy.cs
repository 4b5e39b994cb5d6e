/*
 * Adorner that draws semi-transparent copies of elements while they are moved, leaving the
 * elements themselves in place. Each element gets a VisualBrush, ordered by Level so that higher
 * levels paint later and on top. Each element's origin bounds are kept in a dictionary keyed by
 * element. Show and Hide add the adorner to, and remove it from, the render source's adorner
 * layer, and a flag makes repeated calls do nothing. Offset drives the translate transform that
 * GetDesiredTransform puts before the layer's transform.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Sytazo.Paint
{
    /// <summary>
    /// 元素移动的代理层
    /// </summary>
    public class ElementProxy : Adorner
    {
        private readonly System.Lazy<AdornerLayer> _layer;

        private readonly VisualBrush[] _elementBrushes;

        private readonly System.Collections.Generic.Dictionary<Element, Rect> _elementOriginBoundsDictionary;

        public ElementProxy(Slide slide, IEnumerable<Element> elements)
            : base(slide)
        {
            // Lazy, so the adorner layer is looked up on the first Show rather than in the
            // constructor.
            _layer = new System.Lazy<AdornerLayer>(() => AdornerLayer.GetAdornerLayer(Board.GetRenderSource(slide)));
            _elementOriginBoundsDictionary = new Dictionary<Element, Rect>();
            _elementBrushes = elements.OrderBy(x => x.Level).Select(x =>
            {
                // Bounds are captured here, so later moves of the element do not change where its
                // copy is drawn.
                _elementOriginBoundsDictionary[x] = x.Bounds;
                // Absolute units let OnRender set the viewbox in coordinates rather than as
                // fractions of the visual's size.
                return new VisualBrush((Visual)x)
                {
                    ViewboxUnits = BrushMappingMode.Absolute
                };

            }).ToArray();
            _translateTransform = new TranslateTransform();
            Opacity = 0.75;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="slide"></param>
        /// <param name="elementOriginBoundsDictionary">
        /// keys为elements，values为element的origin bound
        /// </param>
        public ElementProxy(Slide slide, Dictionary<Element, Rect> elementOriginBoundsDictionary)
            : base(slide)
        {
            _layer = new System.Lazy<AdornerLayer>(() => AdornerLayer.GetAdornerLayer(Board.GetRenderSource(slide)));
            // This overload keeps the caller's dictionary by reference, so later edits to it
            // affect rendering. Unlike the other constructor, it also turns off hit testing.
            _elementBrushes = elementOriginBoundsDictionary.OrderBy(x => x.Key.Level).Select(pair => new VisualBrush((Visual)pair.Key)
            {
                ViewboxUnits = BrushMappingMode.Absolute
            }).ToArray();

            _elementOriginBoundsDictionary = elementOriginBoundsDictionary;
            _translateTransform = new TranslateTransform();
            Opacity = 0.75;
            IsHitTestVisible = false;
        }

        private bool _isAttached;

        public void Show()
        {
            if (_isAttached)
            {
                return;
            }

            _layer.Value.Add(this);
            _isAttached = true;
        }

        public void Hide()
        {
            if (!_isAttached)
            {
                return;
            }

            _layer.Value.Remove(this);
            _isAttached = false;
        }

        private readonly TranslateTransform _translateTransform;

        public Vector Offset
        {
            get { return new Vector(_translateTransform.X, _translateTransform.Y); }
            set
            {
                _translateTransform.X = value.X;
                _translateTransform.Y = value.Y;
            }
        }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            // The offset comes first in the group, so it is applied before the transform the layer
            // passes in.
            return new TransformGroup()
            {
                Children = { _translateTransform, transform as Transform }
            };
        }

        protected override void OnRender(DrawingContext dc)
        {
            foreach (VisualBrush brush in _elementBrushes)
            {
                var element = (Element)brush.Visual;
                var originBound = this._elementOriginBoundsDictionary[element];
                // Descendant bounds are local to the element. Shifting them by the origin location
                // places the copy where the element stood; e.g. local (0,0,50,20) with origin
                // (100,40) gives (100,40,50,20).
                var bounds = VisualTreeHelper.GetDescendantBounds(element);
                // 把element变换到origin bound的位置
                bounds.Offset(originBound.Location - new Point(0, 0));
                brush.Viewbox = bounds;
                dc.DrawRectangle(brush, null, bounds);
            }
        }
    }
}
