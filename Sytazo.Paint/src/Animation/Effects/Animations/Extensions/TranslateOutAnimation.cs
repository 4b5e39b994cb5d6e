/*
 * Slides an element from where it sits to just outside its parent. StartPoint is 0,0, and EndPoint
 * is an offset that puts the element beyond a parent edge by MarginTolerance, on the side chosen
 * by Orientation. The offsets come from the element's transformed bounds and the parent's rendered
 * size each time the storyboard is built, and each diagonal case combines one horizontal and one
 * vertical case.
 */
using System;
using System.Windows;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

/// <summary>
/// 平移退出
/// </summary>
public class TranslateOutAnimation : TranslateAnimation
{
    /// <summary>
    /// 创建动画的实例
    /// </summary>
    internal TranslateOutAnimation()
    {
    }

    /// <summary>
    /// 创建动画的实例
    /// </summary>
    /// <param name="owner"></param>
    public TranslateOutAnimation(Element owner) : base(owner)
    {
    }

    /// <inheritdoc />
    protected override void InitializeStoryboard()
    {
        // EndPoint is the offset that carries the element fully outside the parent. Note that LeftToRight
        // here exits toward the right edge, so each direction names where the motion comes from,
        // not where it goes.
        if (OwnerElement.Parent is FrameworkElement parent)
        {
            // Transformed bounds, so the offset is measured from where the element is drawn.
            var ownerBounds = OwnerElement.TransformedBounds();
            switch (Orientation)
            {
                case AnimationOrientation.LeftToRight:
                    // Example: parent width 800, left 100, margin 25 gives 725, so the left edge
                    // ends at 825, 25 past the right side of the parent.
                    EndPoint = new Point(parent.ActualWidth - ownerBounds.Left + MarginTolerance.Right, 0);
                    break;
                case AnimationOrientation.RightToLeft:
                    // Example: left 100, width 50, margin 25 gives -175, so the right edge ends 25
                    // left of the parent.
                    EndPoint = new Point(-ownerBounds.Left - ownerBounds.Width - MarginTolerance.Left, 0);
                    break;
                case AnimationOrientation.TopToBottom:
                    // Moves down until the top edge is MarginTolerance.Bottom below the parent's
                    // height.
                    EndPoint = new Point(0, parent.ActualHeight - ownerBounds.Top + MarginTolerance.Bottom);
                    break;
                case AnimationOrientation.BottomToTop:
                    EndPoint = new Point(0, -ownerBounds.Top - ownerBounds.Height - MarginTolerance.Top);
                    break;
                case AnimationOrientation.LeftTopToRightBottom:
                    // Both axes use the off-right and off-bottom formulas, so the element leaves
                    // past the bottom-right corner.
                    EndPoint = new Point(parent.ActualWidth - ownerBounds.Left + MarginTolerance.Right, parent.ActualHeight - ownerBounds.Top + MarginTolerance.Bottom);
                    break;
                case AnimationOrientation.RightTopToLeftBottom:
                    EndPoint = new Point(-ownerBounds.Left - ownerBounds.Width - MarginTolerance.Left, parent.ActualHeight - ownerBounds.Top + MarginTolerance.Bottom);
                    break;
                case AnimationOrientation.RightBottomToLeftTop:
                    // Both axes use the off-left and off-top formulas, so the element leaves past
                    // the top-left corner.
                    EndPoint = new Point(-ownerBounds.Left - ownerBounds.Width - MarginTolerance.Left, -ownerBounds.Top - ownerBounds.Height - MarginTolerance.Top);
                    break;
                case AnimationOrientation.LeftBottomToRightTop:
                    EndPoint = new Point(parent.ActualWidth - ownerBounds.Left + MarginTolerance.Right, -ownerBounds.Top - ownerBounds.Height - MarginTolerance.Top);
                    break;
                default:
                    // Any value outside these eight directions stops the build with an exception.
                    throw new InvalidOperationException();
            }
        }
        /// 平移阈值已处理，这里直接设置为0
        StartPoint = new Point(0, 0);
        // StartPoint is set even without a FrameworkElement parent; in that case EndPoint keeps
        // its previous value.
        base.InitializeStoryboard();
    }
}
