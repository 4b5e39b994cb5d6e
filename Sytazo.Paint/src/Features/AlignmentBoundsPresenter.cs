/*
 * Draws an AlignmentBounds rectangle as a cross made of its two diagonals, using the settings pen.
 */
using Sytazo.Paint.Framework;
using System.Windows.Media;

namespace Sytazo.Paint.Features
{
    /// <summary>
    /// 显示一个图形的对齐区域。
    /// </summary>
    public sealed class AlignmentBoundsPresenter : AlignmentPresenter<AlignmentBounds>
    {
        /// <inheritdoc />
        protected override void OnRender( DrawingContext dc, AlignmentBounds ratio )
        {
            var pen = Settings.Pen;
            var bounds = ratio.Bounds;
            // Each corner is mapped through BoardPoint before drawing, so the cross follows the
            // same board mapping as the other presenters.
            dc.DrawSnappedLine( pen, BoardPoint( bounds.Left, bounds.Top ), BoardPoint( bounds.Right, bounds.Bottom ) );
            dc.DrawSnappedLine( pen, BoardPoint( bounds.Right, bounds.Top ), BoardPoint( bounds.Left, bounds.Bottom ) );
        }
    }
}
