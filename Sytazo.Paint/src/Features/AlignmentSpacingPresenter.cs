/*
 * Draws an AlignmentSpacing as a dimension across the gap. A horizontal gap gets a line from Left
 * to Right at Center's Y; a vertical gap gets one from Top to Bottom at Center's X. Each end has a
 * perpendicular tick and an arrowhead whose tip points outward to the edge.
 */
using Sytazo.Paint.Features.Settings;
using Sytazo.Paint.Framework;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Sytazo.Paint.Features
{
    /// <summary>
    /// 提供一个用于显示两个图形元素间空隙宽度的对齐线的呈现器。
    /// </summary>
    public sealed class AlignmentSpacingPresenter : AlignmentPresenter<AlignmentSpacing>
    {
        /// <inheritdoc />
        protected override void OnRender(DrawingContext dc, AlignmentSpacing bounds)
        {
            var pen = Settings.Pen;
            var endLength = Settings.EndLength;

            if (bounds.Orientation == Orientation.Horizontal)
            {
                var min = BoardPoint(bounds.Left.ToDouble(), bounds.Center.GetY().ToDouble());
                var max = BoardPoint(bounds.Right.ToDouble(), bounds.Center.GetY().ToDouble());
                // Each tick is centered on its endpoint and extends EndLength to each side,
                // measured in board units.
                dc.DrawSnappedLine(pen, min + new Vector(0, -endLength), min + new Vector(0, endLength));
                dc.DrawSnappedLine(pen, max + new Vector(0, -endLength), max + new Vector(0, endLength));
                dc.DrawSnappedLine(pen, min, max);
                // The arrowhead strokes leave each endpoint at 45 degrees toward the inside of the
                // gap. Example: with EndLength 4, the left tip's strokes reach min plus (4,-4) and
                // min plus (4,4).
                dc.DrawLine(pen, min, min + new Vector(endLength, -endLength));
                dc.DrawLine(pen, min, min + new Vector(endLength, endLength));
                dc.DrawLine(pen, max, max + new Vector(-endLength, -endLength));
                dc.DrawLine(pen, max, max + new Vector(-endLength, endLength));
            }
            else
            {
                var min = BoardPoint(bounds.Center.GetX().ToDouble(), bounds.Top.ToDouble());
                var max = BoardPoint(bounds.Center.GetX().ToDouble(), bounds.Bottom.ToDouble());
                dc.DrawSnappedLine(pen, min + new Vector(-endLength, 0), min + new Vector(endLength, 0));
                dc.DrawSnappedLine(pen, max + new Vector(-endLength, 0), max + new Vector(endLength, 0));
                dc.DrawSnappedLine(pen, min, max);
                // In the vertical case the arrowhead at Top opens downward and the one at Bottom
                // opens upward.
                dc.DrawLine(pen, min, min + new Vector(-endLength, endLength));
                dc.DrawLine(pen, min, min + new Vector(endLength, endLength));
                dc.DrawLine(pen, max, max + new Vector(-endLength, -endLength));
                dc.DrawLine(pen, max, max + new Vector(endLength, -endLength));
            }
        }
    }
}
