/*
 * Draws a translucent, non-interactive picture of a set of slide elements on the adorner layer of
 * the slide's render source, so their movement can be previewed without moving them. Each element
 * becomes a VisualBrush, kept in level order, and is painted at its stored origin bounds. The
 * Offset property drives a translation that GetDesiredTransform applies before the layer's own
 * transform. Show and Hide attach and detach the adorner, and repeated calls are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

using Sytazo.Paint.Framework.Level;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 元素变换的代理类
    /// </summary>
    public class ElementProxy : Adorner
    {
        // 调试过程中发现，当 Adorner 加入后删除，再次添加可能会导致一些异常。
        // 因此修改为 Lazy 的方式，确保对象至多被创建一次。

        private readonly Lazy<AdornerLayer> _layer;
        /// <summary>
        /// Keeps Show and Hide from adding or removing the adorner twice.
        /// </summary>
        private bool _isAttached;
        /// <summary>
        /// Built in level order, which OnRender keeps as its drawing order.
        /// </summary>
        private readonly VisualBrush[] _elementBrushes;
        /// <summary>
        /// Bounds each element had when the proxy was built; rendering places elements by these,
        /// not by their current bounds.
        /// </summary>
        private readonly Dictionary<Element, Rect> _elementOriginBoundsDictionary;
        /// <summary>
        /// Shared by Offset and GetDesiredTransform, so setting Offset changes the rendered
        /// position without rebuilding the brushes.
        /// </summary>
        private readonly TranslateTransform _translateTransform;

        /// <summary>
        /// Keeps only those of the slide's level-sorted elements that are in elements, and
        /// snapshots their current bounds while the brushes are built.
        /// </summary>
        public ElementProxy(Slide slide, IEnumerable<Element> elements)
            : base(slide)
        {
            // The layer is looked up on the first Show or Hide, not during construction, and the
            // Lazy is created without thread safety.
            _layer = new Lazy<AdornerLayer>(() => AdornerLayer.GetAdornerLayer(slide.GetRenderSource()), false);

            _elementOriginBoundsDictionary = new Dictionary<Element, Rect>();
            _elementBrushes = LevelManager.GetLevelSortedElements(slide)
                .Where(x => elements.Contains(x))
                .Select(x =>
                {
                    _elementOriginBoundsDictionary[x] = x.Bounds;
                    return new VisualBrush(x) { ViewboxUnits = BrushMappingMode.Absolute };
                })
                .ToArray();
            _translateTransform = new TranslateTransform();
            // At 0.75 opacity the elements below show through, and with hit testing off the
            // preview takes no input.
            Opacity = 0.75;
            IsHitTestVisible = false;
        }

        /// <summary>
        /// Keeps the caller's dictionary by reference as the origin bounds and orders its keys by
        /// the slide's LevelStorage.
        /// </summary>
        public ElementProxy(Slide slide, Dictionary<Element, Rect> elementOriginBoundsDictionary)
            : base(slide)
        {
            _layer = new Lazy<AdornerLayer>(() => AdornerLayer.GetAdornerLayer(slide.GetRenderSource()), false);

            _elementBrushes = elementOriginBoundsDictionary
                .OrderBy<KeyValuePair<Element, Rect>, ILevelElement>(x => x.Key, slide.LevelStorage)
                .Select(pair => new VisualBrush(pair.Key) { ViewboxUnits = BrushMappingMode.Absolute })
                .ToArray();
            _elementOriginBoundsDictionary = elementOriginBoundsDictionary;

            _translateTransform = new TranslateTransform();
            Opacity = 0.75;
            IsHitTestVisible = false;
        }

        public void Show()
        {
            if (_isAttached)
                return;

            _layer.Value.Add(this);
            _isAttached = true;
        }

        public void Hide()
        {
            if (!_isAttached)
                return;

            _layer.Value.Remove(this);
            _isAttached = false;
        }

        public Vector Offset
        {
            get { return new Vector(_translateTransform.X, _translateTransform.Y); }
            set
            {
                _translateTransform.X = value.X;
                _translateTransform.Y = value.Y;
            }
        }

        /// <summary>
        /// Puts the proxy translation before the transform supplied by the adorner layer, so Offset
        /// applies before the layer's mapping.
        /// </summary>
        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            var group = new TransformGroup();
            group.Children.Add(_translateTransform);
            group.Children.Add(transform as Transform);

            return group;
        }

        /// <summary>
        /// Each element's descendant bounds are moved to its origin location and grown by the
        /// shadow blur radius on every side, and the same rectangle serves as both Viewbox and
        /// drawing area. For example, bounds (0,0,100,50) with origin (200,100) and blur 5 become
        /// (195,95,110,60).
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            foreach (var brush in _elementBrushes)
            {
                // Each brush was built from an element that is also a key in the bounds
                // dictionary, so the cast and the lookup match.
                var element = (Element)brush.Visual;
                var originBounds = _elementOriginBoundsDictionary[element];
                var bounds = VisualTreeHelper.GetDescendantBounds(element);

                bounds.Offset(originBounds.Location - default(Point));
                bounds.Offset(-element.ElementEffect.ShadowBlurRadius, 0);
                bounds.Offset(0, -element.ElementEffect.ShadowBlurRadius);
                bounds.Width += element.ElementEffect.ShadowBlurRadius * 2;
                bounds.Height += element.ElementEffect.ShadowBlurRadius * 2;

                brush.Viewbox = bounds;
                dc.DrawRectangle(brush, null, bounds);
            }
        }
    }
}
