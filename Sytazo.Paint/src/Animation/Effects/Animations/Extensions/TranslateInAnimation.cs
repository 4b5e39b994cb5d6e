/*
 * Slides an element in from just outside its parent. StartPoint is an offset that puts the element
 * beyond the edge that Orientation names as its source, by MarginTolerance. EndPoint is 0,0, so
 * the slide finishes where the element already sits. The offsets come from the element's
 * transformed bounds and the parent's rendered size each time the storyboard is built, and each
 * diagonal case combines one horizontal and one vertical case.
 */
using System;
using System.Windows;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions
{
    /// <summary>
    /// 平移进入
    /// </summary>
    public class TranslateInAnimation : TranslateAnimation
    {
        /// <summary>
        /// 创建动画的实例
        /// </summary>
        internal TranslateInAnimation()
        {
        }

        /// <summary>
        /// 创建动画的实例
        /// </summary>
        /// <param name="owner"></param>
        public TranslateInAnimation(Element owner) : base(owner)
        {
        }

        /// <inheritdoc />
        protected override void InitializeStoryboard()
        {
            // StartPoint is an offset from the current position that places the element fully
            // outside the parent plus the margin. For example, RightToLeft with parent width 800, left
            // 100 and margin 25 gives an X of 725.
            if (OwnerElement.Parent is FrameworkElement parent)
            {
                // Transformed bounds, so the offset is measured from where the element is drawn.
                var ownerBounds = OwnerElement.TransformedBounds();
                switch (Orientation)
                {
                    case AnimationOrientation.LeftToRight:
                        // Example: left 100, width 50, margin 25 gives -175, so the right edge
                        // starts at -25, 25 past the left side of the parent.
                        StartPoint = new Point(-ownerBounds.Left - ownerBounds.Width - MarginTolerance.Left, 0);
                        break;
                    case AnimationOrientation.RightToLeft:
                        StartPoint = new Point(parent.ActualWidth - ownerBounds.Left + MarginTolerance.Right, 0);
                        break;
                    case AnimationOrientation.TopToBottom:
                        // Example: top 60, height 40, margin 25 gives -125, so the bottom edge
                        // starts 25 above the parent.
                        StartPoint = new Point(0, -ownerBounds.Top - ownerBounds.Height - MarginTolerance.Top);
                        break;
                    case AnimationOrientation.BottomToTop:
                        // Example: parent height 600, top 60, margin 25 gives 565, so the top edge
                        // starts at 625, 25 below the parent.
                        StartPoint = new Point(0, parent.ActualHeight - ownerBounds.Top + MarginTolerance.Bottom);
                        break;
                    case AnimationOrientation.LeftTopToRightBottom:
                        // Both axes use the off-left and off-top formulas, so the element starts
                        // beyond the top-left corner.
                        StartPoint = new Point(-ownerBounds.Left - ownerBounds.Width - MarginTolerance.Left, -ownerBounds.Top - ownerBounds.Height - MarginTolerance.Top);
                        break;
                    case AnimationOrientation.RightTopToLeftBottom:
                        StartPoint = new Point(parent.ActualWidth - ownerBounds.Left + MarginTolerance.Right, -ownerBounds.Top - ownerBounds.Height - MarginTolerance.Top);
                        break;
                    case AnimationOrientation.RightBottomToLeftTop:
                        StartPoint = new Point(parent.ActualWidth - ownerBounds.Left + MarginTolerance.Right, parent.ActualHeight - ownerBounds.Top + MarginTolerance.Bottom);
                        break;
                    case AnimationOrientation.LeftBottomToRightTop:
                        StartPoint = new Point(-ownerBounds.Left - ownerBounds.Width - MarginTolerance.Left, parent.ActualHeight - ownerBounds.Top + MarginTolerance.Bottom);
                        break;
                    default:
                        // Any value outside these eight directions stops the build with an
                        // exception.
                        throw new InvalidOperationException();
                }
            }
            /// 平移阈值已处理，这里直接设置为0
            EndPoint = new Point(0, 0);
            // EndPoint is 0,0 even when the parent is not a FrameworkElement; in that case
            // StartPoint keeps its previous value.
            base.InitializeStoryboard();
        }
    }
}
