/*
 * Computes how far a visible area must move to bring a target rectangle into view, and returns the
 * vector to add to the visible bounds. Each axis is handled on its own. For a target smaller than
 * the view, the edge that overhangs is aligned with the view. A target at least as large as the
 * view only causes movement when it lies wholly outside it.
 */
using System.Windows;

namespace Sytazo.Paint.Features.Controls.Navigation
{
    /// <summary>
    /// 滚动视图范围计算帮助类
    /// </summary>
    public class ScrollViewerBoundsCalculator
    {
        /// <summary>
        /// 计算平移至吸附区域边界所需的向量
        /// </summary>
        /// <param name="visibleBounds">可视范围</param>
        /// <param name="bounds">元素范围</param>
        /// <returns>用于平移可视范围的向量</returns>
        public Vector TranslateToAttractiveSpotBounds(Rect visibleBounds, Rect bounds)
        {
            // Example: visible (100,0,200,100) and bounds (80,10,50,20). Left is 20, so vectorX is
            // 20; top is -10 and bottom is 70, so vectorY is 0. The result is (-20,0), which moves
            // the view's left edge onto 80.
            double vectorX = 0;
            double vectorY = 0;

            double left = visibleBounds.Left - bounds.Left;
            if (left > 0)
            {
                vectorX = left;
            }
            else
            {
                double right = visibleBounds.Right - bounds.Right;
                if (right < 0)
                {
                    vectorX = right;
                }
            }

            double top = visibleBounds.Top - bounds.Top;
            if (top > 0)
            {
                vectorY = top;
            }
            else
            {
                double bottom = visibleBounds.Bottom - bounds.Bottom;
                if (bottom < 0)
                {
                    vectorY = bottom;
                }
            }

            // For a target at least as wide as the view, a partly visible target is left alone.
            // One lying wholly to the right yields bounds.Left - visible.Left after the sign flip,
            // and one wholly to the left yields bounds.Right - visible.Right.
            if (bounds.Width >= visibleBounds.Width)
            {
                vectorX = 0;
                double leftTowardRight = bounds.Left - visibleBounds.Right;
                if (leftTowardRight > 0)
                {
                    vectorX = -(leftTowardRight + visibleBounds.Width);
                }

                double rightTowardLeft = bounds.Right - visibleBounds.Left;
                if (rightTowardLeft < 0)
                {
                    vectorX = -(rightTowardLeft - visibleBounds.Width);
                }
            }

            // The same rule applies vertically: a target wholly above aligns the bottoms, and one
            // wholly below aligns the tops.
            if (bounds.Height >= visibleBounds.Height)
            {
                vectorY = 0;
                double bottomTowardUp = bounds.Bottom - visibleBounds.Top;
                if (bottomTowardUp < 0)
                {
                    vectorY = -(bottomTowardUp - visibleBounds.Height);
                }

                double topTowardDown = bounds.Top - visibleBounds.Bottom;
                if (topTowardDown > 0)
                {
                    vectorY = -(topTowardDown + visibleBounds.Height);
                }
            }

            // The working values are view-minus-target offsets, so negating them gives the
            // movement to apply to the visible bounds.
            return new Vector(vectorX * -1, vectorY * -1);
        }
    }
}
