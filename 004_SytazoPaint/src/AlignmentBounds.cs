/*
 * Describes a rectangle plus a corner as alignment data and draws it as an X across the rectangle.
 * The attribute on the data class names the presenter type that draws it.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint
{
    [AlignmentPresenter(typeof(AlignmentBoundsPresenter))]
    [DebuggerDisplay("AlignmentBounds: Bounds={Bounds,nq}")]
    public sealed class AlignmentBounds : AlignmentData
    {
        public enum BoundsCorner
        {
            TopLeft,
            TopRight,
            BottomRight,
            BottomLeft,
        }

        public Rect Bounds { get; }

        public BoundsCorner Corner { get; }

        public AlignmentBounds(Rect bounds, BoundsCorner corner)
        {
            this.Bounds = bounds;
            this.Corner = corner;
        }
    }

    /// <summary>
    /// 高亮长宽比调整提示线路的呈现器。
    /// </summary>
    public sealed class AlignmentBoundsPresenter : AlignmentPresenter<AlignmentBounds>
    {
        private readonly Pen _pen = new Pen(new SolidColorBrush(Color.FromRgb(121, 172, 46)), 1);

        protected override void OnRender(DrawingContext dc, AlignmentBounds ratio)
        {
            var st = ratio.Bounds;
            // The first stroke runs from left-top to right-bottom and the second from right-top to
            // left-bottom. Each point goes through BoardPoint, so the cross lands in board
            // coordinates.
            dc.DrawLine(_pen, this.BoardPoint(st.Left, st.Top), this.BoardPoint(st.Right, st.Bottom));
            dc.DrawLine(_pen, this.BoardPoint(st.Right, st.Top), this.BoardPoint(st.Left, st.Bottom));
        }
    }
}
