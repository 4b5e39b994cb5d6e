/*
 * Computes target content offsets for the board by comparing the visible board area, expressed in
 * current-slide coordinates, with slide-space rectangles. TranslateToBounds shifts just enough to
 * bring an overhanging edge of a given rectangle into view. RecycleArea centres content that is
 * smaller than the view, or closes an empty gap on one side of larger content. GetCanScroll
 * reports how far content extends past each edge. Both offset methods return ContentOffset plus
 * the scaled shift, or the zero vector when the shift is negligible.
 */
using System.Linq;
using System.Windows;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Mathematics;

namespace Sytazo.Paint
{
    internal class BoardBoundsCalculator
    {
        private readonly Board _board;

        /// <summary>
        /// Maps the board's top-left and bottom-right corners into the current slide, giving the
        /// visible area in slide units.
        /// </summary>
        private Rect BoardBounds =>
            new Rect(
                _board.TranslatePoint(new Point(), _board.CurrentSlide),
                _board.TranslatePoint(new Point(_board.ActualWidth, _board.ActualHeight), _board.CurrentSlide));

        #region Constructors

        internal BoardBoundsCalculator(Board board)
        {
            _board = board;
        }

        #endregion

        #region Methods

        internal Vector TranslateToBounds(Rect bounds)
        {
            const double tolerance = 0.00001;
            var boardBounds = BoardBounds;

            var lc = boardBounds.Left - bounds.Left;
            var tc = boardBounds.Top - bounds.Top;
            var rc = boardBounds.Right - bounds.Right;
            var bc = boardBounds.Bottom - bounds.Bottom;

            // x stays 0 when the rectangle overhangs both sides or neither; with lc > 0 it
            // overhangs the left and moves right by lc, and with rc < 0 it moves left by rc.
            // Example: board 0..100 and bounds −20..50 give lc 20 and rc 50, so x = 20.
            var x = 0.0;
            var y = 0.0;

            // 一维左右坐标，一正一负
            if ((lc > 0) ^ (rc < 0))
                x = (lc > 0) ? lc : rc;

            // 一维上下坐标，一正一负
            if ((tc > 0) ^ (bc < 0))
                y = (tc > 0) ? tc : bc;

            // 偏移量
            var offset = new Vector(x, y) * _board.ContentScale;

            // The shift is scaled from slide units to offset units; anything within 0.00001 of
            // zero counts as no move.
            if (!Nearly.Equals(offset, new Vector(), tolerance))
            {
                offset = _board.ContentOffset + offset;
                return offset;
            }

            return new Vector();
        }

        internal Vector RecycleArea()
        {
            const double tolerance = 2;

            var boardBounds = BoardBounds;

            var contentBounds = GetContentBounds();

            // 补偿 BoardOffset 的长度
            var boardOffset = _board.Viewbox.BoardOffset / _board.ContentScale / 2;
            // Widens the content by half the viewbox BoardOffset, converted to slide units by
            // dividing by ContentScale.
            contentBounds = contentBounds.Expand(boardOffset.X, boardOffset.Y, boardOffset.X, boardOffset.Y);

            var x = 0.0;
            var y = 0.0;

            // 一维左右坐标，一正一负

            if (boardBounds.Width > contentBounds.Width)
            {
                // Content narrower than the view is centred. Example: board left 0 width 100 and
                // content left 10 width 40 give x = 0 + 30 − 10 = 20.
                x = boardBounds.Left + (boardBounds.Width - contentBounds.Width) / 2 - contentBounds.Left;
            }
            else
            {
                var lc = boardBounds.Left - contentBounds.Left;
                var rc = boardBounds.Right - contentBounds.Right;

                // Wider content moves only when an edge differs by more than 2 units. If it
                // overhangs the left (lc > 0) but leaves a gap on the right (rc ≥ 0), x = rc
                // aligns the right edges; the mirror case uses lc; overhanging both sides needs no
                // move.
                if (!Nearly.Equals(lc, 0, tolerance) || !Nearly.Equals(rc, 0, tolerance))
                {
                    if ((lc > 0) ^ (rc < 0))
                        x = (lc > 0) ? rc : lc;
                }
            }

            if (boardBounds.Height > contentBounds.Height)
            {
                y = boardBounds.Top + (boardBounds.Height - contentBounds.Height) / 2 - contentBounds.Top;
            }
            else
            {
                var tc = boardBounds.Top - contentBounds.Top;
                var bc = boardBounds.Bottom - contentBounds.Bottom;

                if (!Nearly.Equals(tc, 0, tolerance) || !Nearly.Equals(bc, 0, tolerance))
                {
                    if ((tc > 0) ^ (bc < 0))
                        y = (tc > 0) ? bc : tc;
                }
            }

            // 偏移量
            var offset = new Vector(x, y) * _board.ContentScale;

            // The tolerance of 2 also applies to the scaled shift, so shifts within 2 units are
            // skipped.
            if (!Nearly.Equals(offset, new Vector(), tolerance))
            {
                offset = _board.ContentOffset + offset;
                return offset;
            }

            return new Vector();
        }

        internal Thickness GetCanScroll()
        {
            const double tolerance = 2;

            var boardBounds = BoardBounds;

            var contentBounds = GetContentBounds();

            // 补偿 BoardOffset 的长度
            var boardOffset = _board.Viewbox.BoardOffset / _board.ContentScale;
            // Unlike RecycleArea, the full BoardOffset is added here, not half.
            contentBounds = contentBounds.Expand(boardOffset.X, boardOffset.Y, boardOffset.X, boardOffset.Y);

            var left = boardBounds.Left - contentBounds.Left;
            var top = boardBounds.Top - contentBounds.Top;
            var right = boardBounds.Right - contentBounds.Right;
            var bottom = boardBounds.Bottom - contentBounds.Bottom;

            // When content is narrower than the view there is nothing to scroll horizontally, so
            // both sides report 0.
            if (contentBounds.Width < boardBounds.Width)
            {
                left = 0;
                right = 0;
            }

            if (contentBounds.Height < boardBounds.Height)
            {
                top = 0;
                bottom = 0;
            }

            var scale = _board.ContentScale;

            left = scale * (Nearly.Equals(left, 0, tolerance) ? 0 : left);
            top = scale * (Nearly.Equals(top, 0, tolerance) ? 0 : top);
            right = scale * (Nearly.Equals(right, 0, tolerance) ? 0 : right);
            bottom = scale * (Nearly.Equals(bottom, 0, tolerance) ? 0 : bottom);

            // Right and bottom are negated so that each side is positive when content extends past
            // that edge. Example: a content right edge 30 past the board at scale 2 gives Right
            // 60.
            return new Thickness(left, top, -right, -bottom);
        }

        [Pure]
        private Rect GetContentBounds()
        {
            // Starting from the slide rectangle keeps the result covering the slide even when
            // there are no elements.
            var contentBounds = new Rect(_board.SlideSize);
            foreach (var element in _board.CurrentSlide.Elements)
            {
                contentBounds.Union(element.TransformedBounds());
            }
            return contentBounds;
        }

        #endregion
    }
}
