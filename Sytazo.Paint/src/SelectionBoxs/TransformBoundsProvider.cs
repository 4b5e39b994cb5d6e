/*
 * Computes the on-slide bounds of an element for a selection box. For shape elements it walks the
 * visual tree and rebuilds each visual's drawing under the accumulated rotation and scale. One
 * lazily created instance is shared. The public method stores the element's slide in a field that
 * the bounds mapping later reads, so it must run before the private walk. Each drawing is cloned,
 * stripped of invisible pens, rotated and scaled, then re-centred on the visual's own content
 * bounds in slide coordinates and unioned into the caller's rectangle.
 */
using Sytazo.Paint.Features.Elements.Shapes;
using Sytazo.Paint.Framework;
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.SelectionBoxs
{
    public class TransformBoundsProvider
    {
        private static TransformBoundsProvider _instance;
        private Slide _slide;

        /// <summary>
        /// Alpha at or below this counts as transparent; since it is a byte set to 0, only fully
        /// transparent colours qualify.
        /// </summary>
        private readonly byte EmptyAlpha = 0;
        private TransformBoundsProvider()
        { }

        public static TransformBoundsProvider Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TransformBoundsProvider();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Unions into bounds rather than replacing it, so the caller can gather several elements
        /// into one rectangle.
        /// </summary>
        public void GetRenderTransformBounds(Element element, ref Rect bounds)
        {
            if (element is ShapeElement shapeElement)
            {
                _slide = Slide.GetSlide(element);

                // The starting angle is the element's Rotation plus the rotation found in its
                // RenderTransform matrix.
                var rotateAngle = element.Rotation + GetAngle(element.RenderTransform.Value);
                var transform = element.RenderTransform;

                GetRenderTransformBounds(element, rotateAngle, transform, ref bounds);

                // Falls back when nothing in the tree contributed. The test compares the whole
                // rectangle, so a caller passing non-empty bounds gets no fallback.
                if (bounds == Rect.Empty)
                {
                    bounds.Union(element.TransformedBounds());
                }
            }
            else
            {
                bounds.Union(element.TransformedBounds());
            }
        }

        /// <summary>
        /// 将柔性形状的所有控件绘制整合成单视图，获取视图的Bounds。
        /// </summary>
        private void GetRenderTransformBounds(Visual element, double angle,
            Transform transform, ref Rect bounds)
        {
            // Children that are not UIElement arrive here as null from the as cast and are
            // skipped.
            if (element == null)
            {
                return;
            }

            var count = VisualTreeHelper.GetChildrenCount(element);
            var drawingGroup = VisualTreeHelper.GetDrawing(element);
            // A visual with no drawing of its own adds nothing and passes the unchanged angle to
            // its children.
            if (drawingGroup == null)
            {
                for (int i = 0; i < count; i++)
                {
                    var child = VisualTreeHelper.GetChild(element, i) as UIElement;
                    GetRenderTransformBounds(child, angle, transform, ref bounds);
                }
                return;
            }

            var scale = 1.0;
            // Cloning makes the pen removal and the transform change a copy, not the drawing being
            // rendered.
            var drawingGroupCloned = drawingGroup.Clone();

            // Only direct children of the cloned group are checked; a fully transparent outline is
            // dropped so it does not widen the bounds.
            foreach (Drawing drawing in drawingGroupCloned.Children)
            {
                if (drawing is GeometryDrawing { Pen: not null } target
                    && IsColorTransparent(target.Pen.Brush))
                {
                    target.Pen = null;
                }
            }
            // The size is read before any transform is set, so it is the unrotated size used for
            // the rotation centre and for re-centring.
            var height = drawingGroupCloned.Bounds.Height;
            var width = drawingGroupCloned.Bounds.Width;
            var elementTransform = VisualTreeHelper.GetTransform(element);
            // Scales from the element transform and the child transform are multiplied;
            // with both at identity the product is 1.
            if (transform != null)
            {
                scale *= GetScale(transform, drawingGroupCloned.Bounds);
            }
            if (elementTransform != null)
            {
                angle += GetAngle(elementTransform.Value);
                scale *= GetScale(elementTransform, drawingGroupCloned.Bounds);
            }
            // A product of about zero is treated as a scale of 1.
            if (Math.Abs(scale) < 0.0001)
            {
                scale = 1;
            }

            var renderTransform = new TransformGroup();
            // Rotates about (width / 2, height / 2); a 40 by 20 drawing turns about (20, 10).
            renderTransform.Children.Add(new RotateTransform(angle, width / 2, height / 2));
            if (Math.Abs(scale - 1) > 0.00001)
            {
                renderTransform.Children.Add(new ScaleTransform(scale, scale));
            }
            drawingGroupCloned.Transform = renderTransform;

            var selfBounds = GetSelfTransformBounds(element);

            // Any ShapeBase contributes regardless of its brushes, while other visuals contribute
            // only with a visible Background, Fill or Stroke.
            if (element is ShapeBase shapeBase)
            {
                var outerBounds = drawingGroupCloned.Bounds;
                // Shifts by half the scaled stroke without resizing: thickness 4 at scale 1.5
                // gives an offset of 3 on each axis.
                outerBounds = BoundsAdjustForThickness(outerBounds, shapeBase.StrokeThickness * scale);
                var realBounds = BoundsAdjust(outerBounds, selfBounds, width * scale, height * scale);
                bounds.Union(realBounds);
            }
            else if (!IsTransparent(element, "Background")
                || !IsTransparent(element, "Fill")
                || !IsTransparent(element, "Stroke"))
            {
                var trueBounds = drawingGroupCloned.Bounds;
                var realBounds = BoundsAdjust(trueBounds, selfBounds, width * scale, height * scale);
                bounds.Union(realBounds);
            }

            // Children receive the accumulated angle but the original transform, so their scale is
            // rebuilt from that and their own transform.
            for (int j = 0; j < count; j++)
            {
                var child = VisualTreeHelper.GetChild(element, j) as UIElement;
                GetRenderTransformBounds(child, angle, transform, ref bounds);
            }

        }

        /// <summary>
        /// Read by reflection. A missing property counts as transparent, while a null value or an
        /// unlisted brush type counts as visible.
        /// </summary>
        private bool IsTransparent(Visual element, string propertyName)
        {
            var propInfo = element.GetType().GetProperty(propertyName);
            if (propInfo != null)
            {
                var brush = propInfo.GetValue(element) as Brush;
                return IsColorTransparent(brush);
            }
            return true;
        }

        private bool IsColorTransparent(Brush brush)
        {
            if (brush is SolidColorBrush solidColorBrush)
            {
                return IsSolidColorBrushTransparent(solidColorBrush);
            }

            if (brush is LinearGradientBrush linearGradientBrush)
            {
                return IsLinearGradientBrushTransparent(linearGradientBrush);
            }

            if (brush is RadialGradientBrush radialGradientBrush)
            {
                return IsRadialGradientBrushTransparent(radialGradientBrush);
            }

            return false;
        }

        private bool IsSolidColorBrushTransparent(SolidColorBrush solidColorBrush)
        {
            if (solidColorBrush.Color.A <= EmptyAlpha)
            {
                return true;
            }
            return false;
        }

        private bool IsRadialGradientBrushTransparent(GradientBrush radialGradientBrush)
        {
            return IsColorTransparent(radialGradientBrush.GradientStops);
        }

        private bool IsLinearGradientBrushTransparent(GradientBrush linearGradientBrush)
        {
            return IsColorTransparent(linearGradientBrush.GradientStops);
        }

        private bool IsColorTransparent(GradientStopCollection gradientStops)
        {
            // An empty stop collection counts as transparent, since All holds for no items.
            return gradientStops.All(gradientStop => gradientStop.Color.A <= EmptyAlpha);
        }

        /// <summary>
        /// 获取未经变换的bounds。
        /// </summary>
        private Rect GetSelfTransformBounds(Visual visual)
        {
            // Uses only the visual's own content mapped into slide coordinates; the visual must be
            // a descendant of the stored slide.
            var bounds = VisualTreeHelper.GetContentBounds(visual);
            return visual.TransformToAncestor(_slide).TransformBounds(bounds);
        }

        /// <summary>
        /// 获取变换后的bounds。
        /// </summary>
        private Rect GetTransformBounds(Visual visual)
        {
            var bounds = VisualTreeHelper.GetDescendantBounds(visual);
            return visual.TransformToAncestor(_slide).TransformBounds(bounds);
        }

        /// <summary>
        /// 校正<paramref name="targetBounds" />。
        /// </summary>
        private Rect BoundsAdjust(Rect targetBounds, Rect referenceBounds, double width, double height)
        {
            // Returning Empty makes the caller's Union leave bounds unchanged.
            if (targetBounds.IsEmpty || referenceBounds.IsEmpty)
            {
                return Rect.Empty;
            }

            // Example: a reference of (100, 100, 40, 20) has its centre at (120, 110). A 40 by 20
            // drawing rotated 90° has bounds (10, -10, 20, 40). Together they give (110, 90, 20,
            // 40), centred on (120, 110).
            var centerPoint = new Point(referenceBounds.Left + referenceBounds.Width / 2,
                referenceBounds.Top + referenceBounds.Height / 2);
            return new Rect(centerPoint.X - width / 2 + targetBounds.Left,
                centerPoint.Y - height / 2 + targetBounds.Top, targetBounds.Width, targetBounds.Height);
        }

        private Rect BoundsAdjustForThickness(Rect targetBounds,double thickness)
        {
            targetBounds.Offset(thickness / 2, thickness / 2);
            return targetBounds;
        }

        /// <summary>
        /// Strips the rotation, then compares widths: a 2× scale turns a 50-wide box into a
        /// 100-wide one, giving 2. Only X is measured, and a zero width gives a non-finite result.
        /// </summary>
        private static double GetScale(Transform transform, Rect bounds)
        {
            var matrix = transform.Value;
            if (matrix.IsIdentity)
            {
                return 1;
            }
            else
            {
                matrix.RotatePrepend(-GetAngle(matrix));
                return new MatrixTransform(matrix).TransformBounds(bounds).Width / bounds.Width;
            }
        }

        /// <summary>
        /// Returns the signed angle in degrees from (0, 1) to its image; translation is ignored. A
        /// 90° rotation maps (0, 1) to (-1, 0), giving 90.
        /// </summary>
        private static double GetAngle(Matrix matrix)
        {
            if (matrix.IsIdentity)
            {
                return 0;
            }
            var vector = new Vector(0, 1);
            var transformedVector = matrix.Transform(vector);
            return Vector.AngleBetween(vector, transformedVector);
        }
    }
}
