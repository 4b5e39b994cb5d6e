/*
 * Computes scroll targets for the board. Each method measures a rect against the board's visible
 * area in slide coordinates and returns the content offset to move to, or the default vector when
 * nothing should move. On each axis an exclusive-or test moves content only when exactly one edge
 * lies outside, and only by that edge's distance. The delta is scaled by ContentScale and added to
 * ContentOffset. RecycleArea and GetCanScroll measure all visible elements, widened by the
 * viewbox's BoardOffset, instead of a single rect.
 */
using System;
using System.Windows;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Mathematics;

namespace Sytazo.Paint.Features.Controls.Navigation.AttractiveSpotTranslator
{
    /// <summary>
    ///   <para>根据画板数据计算安全区域边界，提供安全区域计算的相关功能。</para>
    /// </summary>
    public class BoardBoundsCalculator
    {
        /// <summary>
        ///   <para>初始化 <see cref="BoardBoundsCalculator"/> 类的新实例 <br />
        /// </para>
        /// </summary>
        /// <param name="board">画板数据类的实例对象</param>
        public BoardBoundsCalculator(Board board)
        {
            // The board must not be null, since every member dereferences it.
            this._board = board;
        }

        /// <summary>
        /// Brings bounds into view without padding. At scale 1, with the view spanning 0..100 and
        /// bounds -20..50, dl = 20 and dr = 50, so only the left edge is out and dx = 20. Bounds of
        /// -20..120 give dl = 20 and dr = -20; both edges are out, so dx stays 0 and a rect wider
        /// than the view is not moved.
        /// </summary>
        internal Vector TranslateToBounds(Rect bounds)
        {
            var visibleBounds = this.VisibleBoundsInSlideCoordination;

            var dl = visibleBounds.Left - bounds.Left;
            var dt = visibleBounds.Top - bounds.Top;
            var dr = visibleBounds.Right - bounds.Right;
            var db = visibleBounds.Bottom - bounds.Bottom;

            double dx = 0, dy = 0;

            if ((dl > 0) ^ (dr < 0))
            {
                dx = dl > 0 ? dl : dr;
            }

            if ((dt > 0) ^ (db < 0))
            {
                dy = dt > 0 ? dt : db;
            }

            // Deltas are in slide units. Multiplying by ContentScale converts them to board units
            // before ContentOffset is added.
            var offset = new Vector(dx, dy) * this._board.ContentScale;
            if (!Nearly.Equals(offset, default))
            {
                offset += this._board.ContentOffset;
                return offset;
            }
            return default;
        }

        /// <summary>
        ///   <para>将指定的光标区域跳转至安全区域<br />
        /// 主要围用于光标跳转。
        /// </para>
        /// </summary>
        /// <param name="caretBounds">光标边界矩形</param>
        /// <param name="elementOffset">元素坐标的偏移量</param>
        /// <returns>
        /// 光标跳转所需的偏移量向量
        /// </returns>
        public Vector TranslateToCaretBounds(Rect caretBounds, Vector elementOffset)
        {
            var safeBounds = this.VisibleBoundsInSlideCoordination;

            // 为光标预留预留前置空间点位

            // 上/左 边界预留
            var leftpadding = 15 / this._board.ContentScale;
            // Both of these are 15 board pixels in slide units, which is 7.5 at ContentScale 2.
            // The right and bottom reserves are then -(7.5 + 30) = -37.5, so more room is kept
            // after the caret than before it.
            var topping = leftpadding;
            var bottomping = -(leftpadding + 15 * this._board.ContentScale);

            // 右/下 边界预留
            var rightping = -(leftpadding + 15 * this._board.ContentScale);

            // A positive dl or dt means the padded caret reaches past the left or top edge; a
            // negative dr or db means it reaches past the right or bottom edge.
            var dl = safeBounds.Left - caretBounds.Left + leftpadding;
            var dt = safeBounds.Top - caretBounds.Top + topping;
            var dr = safeBounds.Right - caretBounds.Right + rightping;
            var db = safeBounds.Bottom - caretBounds.Bottom + bottomping;

            double dx = 0, dy = 0;

            // If both edges on an axis are violated, the padded caret is larger than the room
            // left, and that axis is not moved.
            if (dl > 0 ^ dr < 0)
            {
                dx = dl > 0 ? dl : dr;
            }

            if ((dt > 0) ^ (db < 0))
            {
                dy = dt > 0 ? dt : db;
            }

            if (Nearly.Equals(dx, 0) && Nearly.Equals(dy, 0))
            {
                // 已经在范围之内，不需要跳转
                // 范围外光标位置不满足条件的时候，也默认不跳转
                if ((elementOffset.Y > 0 || elementOffset.X > 0))
                {
                    return default;
                }
                // The result is almost no movement, but it is not the default vector. A consumer
                // that skips default, such as BoardTranslator.TranslateCore, therefore still
                // issues a move.
                return this._board.ContentOffset + new Vector(0.0001, 0.0001);
            }

            var offset = new Vector(dx, dy);

            // When the caret is translated, no need to translate anymore.

            if (!Nearly.Equals(offset, default))
            {
                // A non-zero delta returns here as ContentOffset plus the delta in board units.
                offset = this._board.ContentOffset + offset * this._board.ContentScale;
                return offset;
            }

            var visibleBounds = this._board.CurrentSlide.GetVisibleBoundsWithAllElements();

            // 画板平移及缩放后引起的安全区域偏移
            var boardOffset = this._board.Viewbox.BoardOffset / this._board.ContentScale / 2;
            visibleBounds = visibleBounds.Expand(boardOffset.X, boardOffset.Y, boardOffset.X, boardOffset.Y);

            // 重新计算位移量

            if (dx > safeBounds.Width)
            {
                safeBounds.Width = 0;
            }
            else
            {
                safeBounds.Width -= dx;
            }

            if (dy > safeBounds.Height)
            {
                safeBounds.Height = 0;
            }
            else
            {
                safeBounds.Height -= dy;
            }

            // 当光标元素超过显示边界的时候，将向光标方向移动到光标位置
            if (safeBounds.Width > visibleBounds.Width)
            {
                // dx 为固定移动到的光标偏移量
                var differWidth = safeBounds.Width - visibleBounds.Width;
                dx -= differWidth;
            }
            else
            {
                // 传入光标偏移量
                // 光标超出白名单值 则移动到安全区域
                double estrange = 0;
                dl = safeBounds.Left - visibleBounds.Left;
                dr = safeBounds.Right - visibleBounds.Right;
                // 为了照顾老UI无光标时的缩放还原，缩放后的偏移量控制在2个像素以内
                if (!Nearly.Equals(dl, 0, 2) || !Nearly.Equals(dr, 0, 2))
                {
                    if ((dl > 0) ^ (dr < 0))
                    {
                        estrange = dl > 0 ? dr : dl;
                    }
                }

                dx += estrange;
            }

            if (safeBounds.Height > visibleBounds.Height)
            {
                // dy 为固定移动到的光标偏移量
                var differHeight = safeBounds.Height - visibleBounds.Height;
                dy -= differHeight;
            }
            else
            {
                // 传入光标偏移量
                // 光标超出白名单值 则移动到安全区域

                double estrange = 0;
                dt = safeBounds.Top - visibleBounds.Top;
                db = safeBounds.Bottom - visibleBounds.Bottom;

                if (!Nearly.Equals(dt, 0, 2) || !Nearly.Equals(db, 0, 2))
                {
                    if ((dt > 0) ^ (db < 0))
                    {
                        estrange = dt > 0 ? db : dt;
                    }
                }

                dy += estrange;
            }

            if (!Nearly.Equals(dy, 0) && Nearly.Equals(elementOffset.X, 0))
            {
                dx = 0;
            }

            if (!Nearly.Equals(dx, 0) && Nearly.Equals(elementOffset.Y, 0))
            {
                dy = 0;
            }

            offset = new Vector(dx, dy);

            if (!Nearly.Equals(offset, default))
            {
                offset = this._board.ContentOffset + offset * this._board.ContentScale;
                return offset;
            }

            return default;
        }


        /// <summary>
        ///   <para>将指定的附靠区域跳转至安全区域 <br />
        /// 主要围绕于高亮区域跳转。</para>
        /// </summary>
        /// <param name="bounds">附靠区域矩形</param>
        /// <returns>
        /// 光标跳转所需的偏移量向量
        /// </returns>
        public Vector TranslateToAttractiveSpotBounds(Rect bounds)
        {
            // Spots get 15 board pixels of padding on every side. At scale 1, with safe bounds
            // 0..100 and a spot at 95..105, dl = -80 and dr = -20, so dx = -20 and the spot ends
            // at 75..85.
            var safeBounds = this.VisibleBoundsInSlideCoordination;

            // 为光标预留预留前置空间点位
            var padding = 15 / this._board.ContentScale;
            var h_padding = padding;
            var v_padding = padding;

            var dl = safeBounds.Left - bounds.Left + h_padding;
            var dt = safeBounds.Top - bounds.Top + v_padding;
            var dr = safeBounds.Right - bounds.Right - h_padding;
            var db = safeBounds.Bottom - bounds.Bottom - v_padding;

            double dx = 0, dy = 0;

            if ((dl > 0) ^ (dr < 0))
            {
                dx = dl > 0 ? dl : dr;
            }

            if ((dt > 0) ^ (db < 0))
            {
                dy = dt > 0 ? dt : db;
            }

            // A spot larger than the view on an axis is not moved on that axis, even when only one
            // of its edges is out.
            if (bounds.Width > safeBounds.Width)
            {
                dx = 0;
            }

            if (bounds.Height > safeBounds.Height)
            {
                dy = 0;
            }

            if (Nearly.Equals(dx, 0) && Nearly.Equals(dy, 0))
            {
                // 已经在范围之内，不需要跳转
                return default;
            }

            var offset = new Vector(dx, dy);

            // When the caret is translated, no need to translate anymore.

            if (!Nearly.Equals(offset, default))
            {
                offset = this._board.ContentOffset + offset * this._board.ContentScale;
                return offset;
            }

            return default;
        }

        /// <summary>
        ///   <para>将可回收区域跳转至安全区域<br />
        /// 保证画面正常显示，不可三指移动超出设定回收区域
        /// </para>
        /// </summary>
        /// <returns>
        /// 光标跳转所需的偏移量向量
        /// </returns>
        internal Vector RecycleArea()
        {
            // Without a Viewbox there is no BoardOffset, so nothing moves.
            if (this._board.Viewbox == null)
            {
                return default;
            }

            var safeBounds = this.VisibleBoundsInSlideCoordination;
            var visibleBounds = this._board.CurrentSlide.GetVisibleBoundsWithAllElements();

            // 画板平移及缩放后引起的安全区域偏移
            var boardOffset = this._board.Viewbox.BoardOffset / this._board.ContentScale / 2;
            // Each side is widened by half of BoardOffset in slide units; GetCanScroll uses the
            // whole BoardOffset.
            visibleBounds = visibleBounds.Expand(boardOffset.X, boardOffset.Y, boardOffset.X, boardOffset.Y);

            double dx = 0, dy = 0;

            if (safeBounds.Width > visibleBounds.Width)
            {
                // Content narrower than the view is centred. With safe bounds 0..200 and content
                // 10..110, dx = 0 + (200 - 100) / 2 - 10 = 40, which moves the content to 50..150.
                dx = safeBounds.Left + (safeBounds.Width - visibleBounds.Width) / 2 - visibleBounds.Left;
            }
            else
            {
                // 传入的是可见元素边界
                // 上下左右边界都在可视范围内才进行定位
                var dl = safeBounds.Left - visibleBounds.Left;
                var dr = safeBounds.Right - visibleBounds.Right;

                if (!Nearly.Equals(dl, 0, 2) ||
                    !Nearly.Equals(dr, 0, 2))
                {
                    // Wider content is pulled back only when one edge shows a gap. With safe
                    // bounds 0..100 and content 30..250, dl = -30 and dr = -150, so dx = dl = -30
                    // and the left edge lands on 0. Gaps of 2 units or less on both edges are
                    // ignored.
                    if ((dl > 0) ^ (dr < 0))
                    {
                        dx = dl > 0 ? dr : dl;
                    }
                }
            }

            if (safeBounds.Height > visibleBounds.Height)
            {
                // The vertical axis uses the same centring and gap rules.
                dy = safeBounds.Top + (safeBounds.Height - visibleBounds.Height) / 2 - visibleBounds.Top;
            }
            else
            {
                var dt = safeBounds.Top - visibleBounds.Top;
                var db = safeBounds.Bottom - visibleBounds.Bottom;

                if (!Nearly.Equals(dt, 0, 2) ||
                    !Nearly.Equals(db, 0, 2))
                {
                    if ((dt > 0) ^ (db < 0))
                    {
                        dy = dt > 0 ? db : dt;
                    }
                }
            }

            var offset = new Vector(dx, dy) * this._board.ContentScale;

            // This 2-unit tolerance is in board units, since the offset is already scaled.
            if (!Nearly.Equals(offset, default, 2))
            {
                // 对于未进行缩放的场景，当offset为0时，表示目前位置合适，无需再跳转

                offset = this._board.ContentOffset + offset;
                return offset;
            }

            return default;
        }

        /// <summary>
        /// 获取画板在各方向上可滚动的边距
        /// </summary>
        public Thickness GetCanScroll()
        {
            if (this._board.Viewbox == null)
            {
                return default;
            }

            var safeBounds = this.VisibleBoundsInSlideCoordination;
            var visibleBounds = this._board.CurrentSlide.GetVisibleBoundsWithAllElements();

            var boardOffset = this._board.Viewbox.BoardOffset / this._board.ContentScale;
            visibleBounds = visibleBounds.Expand(boardOffset.X, boardOffset.Y, boardOffset.X, boardOffset.Y);

            // Each value is how far the widened content reaches past one edge of the view. At
            // scale 1, with safe bounds 0..100 and content -40..130, left is 40 and right becomes
            // 30 after the sign flip. An axis where the content is smaller than the view reports 0
            // on both sides.
            var updatedLeft = safeBounds.Left - visibleBounds.Left;
            var updatedTop = safeBounds.Top - visibleBounds.Top;
            var updatedLeftOffset = safeBounds.Right - visibleBounds.Right;
            var updatedTopOffset = safeBounds.Bottom - visibleBounds.Bottom;

            if (visibleBounds.Width < safeBounds.Width)
            {
                updatedLeft = 0;
                updatedLeftOffset = 0;
            }

            if (visibleBounds.Height < safeBounds.Height)
            {
                updatedTop = 0;
                updatedTopOffset = 0;
            }

            var boardScale = this._board.ContentScale;
            // Differences of 2 slide units or less are snapped to 0 before being scaled into board
            // units.
            updatedLeft = boardScale * (Nearly.Equals(updatedLeft, 0, 2) ? 0 : updatedLeft);
            updatedTop = boardScale * (Nearly.Equals(updatedTop, 0, 2) ? 0 : updatedTop);
            updatedLeftOffset = boardScale * (Nearly.Equals(updatedLeftOffset, 0, 2) ? 0 : updatedLeftOffset);
            updatedTopOffset = boardScale * (Nearly.Equals(updatedTopOffset, 0, 2) ? 0 : updatedTopOffset);

            // Right and bottom are negated so that each margin is positive where content extends
            // past that edge.
            return new Thickness(updatedLeft, updatedTop, -updatedLeftOffset, -updatedTopOffset);
        }

        private Rect VisibleBoundsInSlideCoordination
        {
            get
            {
                var visibleBoardBounds = new Rect(0, 0, this._board.ActualWidth, this._board.ActualHeight);
                var currentSlide = this._board.CurrentSlide;
                // Maps the board's own rect into the current slide's coordinates, so every rect in
                // this class is in slide units. Rect(Point, Point) normalises the corners.
                var safeBoardTopLeft = this._board.TranslatePoint(visibleBoardBounds.TopLeft, currentSlide);
                var safeBoardBottomRight = this._board.TranslatePoint(visibleBoardBounds.BottomRight, currentSlide);
                return new Rect(safeBoardTopLeft, safeBoardBottomRight);
            }
        }

        #region 字段

        private readonly Board _board;

        #endregion
    }
}
