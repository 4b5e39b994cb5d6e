/*
 * Pixel erasing for slide elements that implement IMask, done by cutting ellipses out of each
 * element's opacity mask. MoveTexture is called once per eraser position. It converts the eraser
 * into each hit element's own coordinates. On an element's first hit it swaps the element's
 * OpacityMask for a brush that excludes a shared geometry group. Later hits only add ellipses to
 * that group. A per-element record keeps the pre-erase brush, so CreateUndoRedo can switch between
 * the old and erased masks.
 */
using System.Windows;
using System.Windows.Media;
using Sytazo.Documents;
using Sytazo.Documents._Operations;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 像素擦除：橡皮擦经过 <see cref="IMask"/> 元素时，把擦过的地方从元素的不透明度蒙版里挖掉
    /// </summary>
    internal class EraserMask
    {
        private readonly Slide _slide;
        private readonly Dictionary<Element, ErasedArea> _erasedAreas = new Dictionary<Element, ErasedArea>();

        public EraserMask(Slide slide)
        {
            _slide = slide;
        }

        /// <summary>
        /// 橡皮擦以 <paramref name="point"/>（页面坐标）为中心、大小为 <paramref name="eraserSize"/> 擦一次
        /// </summary>
        public void MoveTexture(Point point, Size eraserSize)
        {
            foreach (Element element in _slide.Elements.OfType<IMask>().OfType<Element>().ToList())
            {
                // Elements outside the slide's tree, or with no transform from the slide, are
                // skipped.
                if (!_slide.IsAncestorOf(element) || !(_slide.TransformToDescendant(element) is Transform toElement))
                {
                    continue;
                }

                // Radii are half the eraser size, so a 20×10 eraser gives radii 10 and 5, mapped
                // into element-local coordinates.
                var eraser = new EllipseGeometry(point, eraserSize.Width / 2, eraserSize.Height / 2, toElement);
                // Local bounds start at 0,0 and take the element's render size.
                var elementBounds = new Rect(element.RenderSize);
                if (!eraser.Bounds.IntersectsWith(elementBounds))
                {
                    continue;
                }

                // Only the first hit records OpacityMask, so OriginalMask stays the brush from
                // before any erasing on repeated hits.
                if (!_erasedAreas.TryGetValue(element, out ErasedArea area))
                {
                    area = new ErasedArea(element.OpacityMask);
                    area.Mask = CreateMask(elementBounds, area.Erased);
                    _erasedAreas[element] = area;
                    element.OpacityMask = area.Mask;
                }

                // The mask keeps a live reference to the group, so each new spot shows at once.
                area.Erased.Children.Add(eraser);
            }
        }

        /// <summary>
        /// 擦到过的元素
        /// </summary>
        public List<Element> GetErasedElementList()
        {
            return _erasedAreas.Keys.ToList();
        }

        /// <summary>
        /// 撤销时换回擦之前的蒙版，重做时换回擦之后的蒙版；没有擦到任何元素时为空
        /// </summary>
        public IOperation CreateUndoRedo()
        {
            if (_erasedAreas.Count == 0)
            {
                return null;
            }

            // The pairs are copied now, but their groups keep growing if erasing continues.
            var areas = _erasedAreas.ToList();
            return new ActionOperation(
                () => areas.ForEach(pair => pair.Key.OpacityMask = pair.Value.OriginalMask),
                () => areas.ForEach(pair => pair.Key.OpacityMask = pair.Value.Mask));
        }

        private static Brush CreateMask(Rect elementBounds, GeometryGroup erased)
        {
            // The remaining area is opaque; the viewbox is pinned to the element so the mask does
            // not stretch to the remaining shape.
            var remaining = new CombinedGeometry(GeometryCombineMode.Exclude, new RectangleGeometry(elementBounds), erased);
            var group = new DrawingGroup();
            group.Children.Add(new GeometryDrawing(Brushes.Transparent, null, new RectangleGeometry(elementBounds)));
            group.Children.Add(new GeometryDrawing(Brushes.Black, null, remaining));
            return new DrawingBrush(group)
            {
                Stretch = Stretch.None,
                ViewboxUnits = BrushMappingMode.Absolute,
                Viewbox = elementBounds,
                ViewportUnits = BrushMappingMode.Absolute,
                Viewport = elementBounds,
            };
        }

        /// <summary>
        /// Per-element erase state: the replaced brush, the accumulated ellipses and the brush
        /// built from them.
        /// </summary>
        private class ErasedArea
        {
            public ErasedArea(Brush originalMask)
            {
                OriginalMask = originalMask;
            }

            public Brush OriginalMask { get; }

            /// <summary>
            /// Gains one ellipse per hit and is never cleared.
            /// </summary>
            public GeometryGroup Erased { get; } = new GeometryGroup();

            public Brush Mask { get; set; }
        }
    }
}
