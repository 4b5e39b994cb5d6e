/*
 * Extension helpers for Element cover three jobs: raising inner-selection routed events, rotating
 * an element around a pivot given as fractions of its bounds, and deep-cloning through save info.
 * The pivot helpers convert that pivot between its rotated (visual) and unrotated (logical) form.
 * RotateAtOrigin chains GetVisualOriginPoint, OriginToSlide and RotateAt. The pivot stays in 0..1
 * fractions of the bounds size until OriginToSlide turns it into slide coordinates.
 */
using System.Linq;
using System.Windows;
using Sytazo.Core;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Documents;
using Sytazo.Mathematics;
using Sytazo.Paint.Base;
using Sytazo.Paint.Effects.Animations;
using Sytazo.Paint.Operations;
using Sytazo.Paint.Shapes;
using Sytazo.Windows;
using Sytazo.Windows.Media;
using CodeContract = System.Diagnostics.Contracts.Contract;

namespace Sytazo.Paint
{
    public static class ElementExtensions
    {
        /// <summary>
        /// Raises Slide.InnerSelectionChangedEvent from the element, carrying parent and the items
        /// boxed into a new List&lt;object&gt;; an empty array yields an empty list.
        /// </summary>
        public static void InnerSelect<T>(this Element element, [NotNull] object parent, [NotNull] params T[]selectedItems)
        {
            element.RaiseEvent(new RoutedInnerCollectionChangedEventArgs<object>(
                Slide.InnerSelectionChangedEvent,
                element,
                parent,
                selectedItems.Select(item => (object)item).ToList()));
        }



        /// <summary>
        /// Raises the same event as InnerSelect, but with a null item list instead of a list.
        /// </summary>
        public static void ClearInnerSelect([NotNull] this Element element, [NotNull] object parent)
        {
            element.RaiseEvent(new RoutedInnerCollectionChangedEventArgs<object>(
                Slide.InnerSelectionChangedEvent, element, parent, null));
        }



        public static void RotateAt(this Element element,double angle,Point originInSlide)
        {
            Rect originBounds = element.Bounds;
            Point oldCenter = originBounds.Center();
            Vector orignToCenter = oldCenter - originInSlide;
            // This is the displacement of the center: the center-to-pivot vector rotated by
            // -angle, reattached at the pivot, minus the old center. With center (5,5), pivot
            // (0,0) and angle 180, the vector (5,5) becomes (-5,-5), so the element moves by
            // (-10,-10).
            Vector rotated = (orignToCenter.Rotate(-angle) + originInSlide - oldCenter);
            // Shifting Location by the center's displacement keeps the size and moves the center
            // onto its rotated position; only then is Rotation increased.
            element.Location = originBounds.Location + rotated;
            element.Rotation += angle;
        }



        public static void RotateAtOrigin(this Element element, double angle)
        {
            // The stored logical origin is first rotated by the element's current Rotation, so the
            // pivot follows the drawn shape.
            Point visualOrigin = GetVisualOriginPoint(element.Bounds,element.Rotation,element.LogicalOriginPoint);
            Point originInSlide = OriginToSlide(element,visualOrigin);
            element.RotateAt(angle,originInSlide);
        }



        public static Point OriginToSlide(this Element element,Point visualOrigin)
        {
            Rect bounds = element.Bounds;
            // Scales the fractional origin by the bounds size and adds Location; e.g. Location
            // (100,50), size 200x100 and origin (0.5,0.5) give (200,100).
            return new Point(
                element.Location.X + bounds.Width * visualOrigin.X,
                element.Location.Y + bounds.Height * visualOrigin.Y);
        }



        public static Point GetVisualOriginPoint(Rect bounds,double rotation,Point logicalOrigin)
        {
            Point center = new Point(bounds.Width/2,bounds.Height/2);
            Point visualOrigin = ShapeElementHelper.Rotate(new Point(logicalOrigin.X * bounds.Width, logicalOrigin.Y * bounds.Height), center, rotation);
            // Converts back to fractions; a zero width or height gives NaN or infinite values,
            // since double division does not throw.
            return new Point(visualOrigin.X/bounds.Width,visualOrigin.Y/bounds.Height);
        }



        public static Point GetLogicalOriginPoint(Rect bounds,double rotation,Point visualOrigin)
        {
            Point center = new Point(bounds.Width/2,bounds.Height/2);
            // Inverse of GetVisualOriginPoint: the offset from the center is rotated by -rotation
            // and the center is added back.
            Point logicalOrigin = ShapeElementHelper.GetRotateVector(new Point(bounds.Width*visualOrigin.X,bounds.Height*visualOrigin.Y)-center,-rotation)+center;
            return new Point(logicalOrigin.X/bounds.Width,logicalOrigin.Y/bounds.Height);
        }



        [Pure]
        [CanBeNull]
        public static T DeepClone<T>([NotNull] this T element, bool useFinalState) where T : Element
        {
            // The clone is built from a Clone of the save info rather than the source's own; a
            // null at either step makes the method return null.
            var saveInfo = element.GetElementSaveInfo()?.Clone();
            var newElement = saveInfo?.ToElement();

            if (newElement == null)
            {
                return null;
            }

            // 坐标平移：克隆元素应该与原始元素在同一个位置
            var slide = Slide.GetSlide(element);
            if (slide != null)
            {
                Point renderOffset = element.TranslatePoint(new Point(), slide);
                double offsetX = ((Element)newElement).RenderTransform.Value.OffsetX;
                double offsetY = ((Element)newElement).RenderTransform.Value.OffsetY;
                // This is the gap between where the source is rendered in the slide and the
                // clone's own render-transform offset; moving the clone's bounds by it puts both
                // at the same place.
                Vector transformOffset = renderOffset - new Point(offsetX, offsetY);
                var bounds = ((Element)newElement).Bounds;
                bounds.Offset(transformOffset);
                ((Element)newElement).Bounds = bounds;
            }

            // Clearing the clone's animation list leaves it with no animations.
            if (useFinalState)
            {
                ((Element)newElement).GetAnimations().Clear();
            }

            return (T)newElement;
        }

    }
}
