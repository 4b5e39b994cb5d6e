/*
 * Draws an AlignmentLine as one snapped segment at its Position. The segment spans PointMin to
 * PointMax along the line's orientation.
 */
using Sytazo.Paint.Features.Mathematics;
using Sytazo.Paint.Framework;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Sytazo.Paint.Features
{
    /// <summary>
    /// 对齐线的呈现器。
    /// </summary>
    public sealed class AlignmentLinePresenter : AlignmentPresenter<AlignmentLine>
    {
        /// <inheritdoc />
        protected override void OnRender( DrawingContext dc, AlignmentLine line )
        {
            var position = line.Position.ToDouble();
            Point min = line.PointMin.ToPoint();
            Point max = line.PointMax.ToPoint();
            var pen = Settings.Pen;
            // LineOutOffset extends both ends outward, and it is added after BoardPoint, so it is
            // in board units. Example: with offset 5, a horizontal span from 10 to 50 runs from
            // board(10) minus 5 to board(50) plus 5.
            var offset = Settings.LineOutOffset;
            if ( line.Orientation == Orientation.Horizontal )
            {
                dc.DrawSnappedLine( pen, BoardPoint( min.X, position ) + new Vector( -offset, 0 ), BoardPoint( max.X, position ) + new Vector( offset, 0 ) );
            }
            else
            {
                dc.DrawSnappedLine( pen, BoardPoint( position, min.Y ) + new Vector( 0, -offset ), BoardPoint( position, max.Y ) + new Vector( 0, offset ) );
            }
        }
    }
}
