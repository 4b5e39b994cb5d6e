/*
 * Draws a dimension mark beside one edge described by an AlignmentLength. A line is drawn parallel
 * to the edge and pushed outward by EndLength. Extension ticks run from the edge across that line,
 * and an arrowhead sits at each end. Top and Bottom edges run along X at Position; Left and Right
 * edges run along Y. All offsets are added after BoardPoint, so they are measured in board units,
 * not document units.
 */
using Sytazo.Paint.Features.Mathematics;
using Sytazo.Paint.Framework;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Features
{
    /// <summary>
    /// 提供一个用于显示元素长或宽的对齐线的呈现器。
    /// </summary>
    public sealed class AlignmentLengthPresenter : AlignmentPresenter<AlignmentLength>
    {
        /// <inheritdoc />
        protected override void OnRender( DrawingContext dc, AlignmentLength line )
        {
            var position = line.Position.ToDouble();
            var min = line.PointMin.ToPoint();
            var max = line.PointMax.ToPoint();
            var pen = Settings.Pen;
            var endLength = Settings.EndLength;
            // Left and Top push the mark toward negative coordinates, and Right and Bottom toward
            // positive ones. Example: with EndLength 4 and Top, lineOffset is -4. The dimension
            // line lies 4 units above the edge, and each tick runs from the edge to 8 above it.
            var lineOffset = line.Direction == AlignmentLength.BoundsDirection.Left || line.Direction == AlignmentLength.BoundsDirection.Top ? -endLength : endLength;

            if ( line.Direction == AlignmentLength.BoundsDirection.Top || line.Direction == AlignmentLength.BoundsDirection.Bottom )
            {
                var lineMin = BoardPoint( min.X, position );
                var lineMax = BoardPoint( max.X, position );
                dc.DrawSnappedLine( pen, lineMin + new Vector( 0.0, lineOffset ), lineMax + new Vector( 0.0, lineOffset ) );
                // The tick spans twice the offset, so it crosses the dimension line and reaches
                // past it.
                dc.DrawSnappedLine( pen, lineMin + new Vector( 0.0, lineOffset + lineOffset ), lineMin );
                // This stroke and the next form an arrowhead whose tip is on the dimension line at
                // the min end. Both strokes open toward +X, one toward each side of the line.
                dc.DrawLine( pen, lineMin + new Vector( 0.0, lineOffset ), lineMin + new Vector( endLength, lineOffset + lineOffset ) );
                dc.DrawLine( pen, lineMin + new Vector( 0.0, lineOffset ), lineMin + new Vector( endLength, 0.0 ) );
                dc.DrawSnappedLine( pen, lineMax + new Vector( 0.0, lineOffset + lineOffset ), lineMax );
                // This is the mirror arrowhead at the max end, opening toward -X.
                dc.DrawLine( pen, lineMax + new Vector( 0.0, lineOffset ), lineMax + new Vector( -endLength, lineOffset + lineOffset ) );
                dc.DrawLine( pen, lineMax + new Vector( 0.0, lineOffset ), lineMax + new Vector( -endLength, 0.0 ) );
            }
            else
            {
                // For Left and Right the same marks are built with the axes swapped. Position is
                // the X coordinate here, and the span runs from min.Y to max.Y.
                var lineMin = BoardPoint( position, min.Y );
                var lineMax = BoardPoint( position, max.Y );
                dc.DrawSnappedLine( pen, lineMin + new Vector( lineOffset, 0.0 ), lineMax + new Vector( lineOffset, 0.0 ) );
                dc.DrawSnappedLine( pen, lineMin + new Vector( lineOffset + lineOffset, 0.0 ), lineMin );
                dc.DrawLine( pen, lineMin + new Vector( lineOffset, 0.0 ), lineMin + new Vector( lineOffset + lineOffset, endLength ) );
                dc.DrawLine( pen, lineMin + new Vector( lineOffset, 0.0 ), lineMin + new Vector( 0.0, endLength ) );
                dc.DrawSnappedLine( pen, lineMax + new Vector( lineOffset + lineOffset, 0.0 ), lineMax );
                dc.DrawLine( pen, lineMax + new Vector( lineOffset, 0.0 ), lineMax + new Vector( lineOffset + lineOffset, -endLength ) );
                dc.DrawLine( pen, lineMax + new Vector( lineOffset, 0.0 ), lineMax + new Vector( 0.0, -endLength ) );
            }
        }
    }
}
