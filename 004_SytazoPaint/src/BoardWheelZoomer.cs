/*
 * Turns mouse wheel, horizontal tilt and Scroll Lock arrow keys into zoom and pan requests for the
 * board. Start subscribes to KeyDown and MouseWheel and hooks the window procedure for
 * WM_MOUSEHWHEEL. With Ctrl held, the wheel zooms, stepping through the given scale levels for
 * whole notches or changing the scale continuously for partial deltas; otherwise it scrolls
 * vertically. Scroll distances are capped by GetCanScroll, and every change goes to the shared
 * BoardZoomAnimator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using Keyboard = System.Windows.Input.Keyboard;

namespace Sytazo.Paint
{
    public class BoardWheelZoomer
    {
        private readonly Board _board;
        private readonly BoardBoundsCalculator _bounder;
        private readonly BoardZoomAnimator _animator;

        /// <summary>
        /// Treated as ascending: the first entry acts as the minimum and the last as the maximum.
        /// </summary>
        private readonly double[] _scaleLevels;

        // 滚动一格时移动比例
        private const double LevelMagnification = 240.0;

        /// <summary>
        /// Horizontal wheel message, which WPF does not raise as a routed event, hence the window
        /// hook in Start.
        /// </summary>
        private const int WM_MOUSEHWHEEL = 0x020E;

        #region Constructors

        public BoardWheelZoomer(Board board, IEnumerable<double> scaleLevels)
        {
            _board = board;
            _bounder = new BoardBoundsCalculator(board);
            _animator = BoardZoomAnimator.GetZoomAnimator(board);

            // An array argument is kept as is; any other sequence is copied once.
            _scaleLevels = (scaleLevels as double[]) ?? scaleLevels.ToArray();
        }

        private void Board_KeyDown(object sender, KeyEventArgs e)
        {
            //Scroll Lock键（按下开启滚动后滚轮滚动„„）
            if (Keyboard.IsKeyToggled(Key.Scroll))
            {
                // Applies only while Scroll Lock is toggled: arrow keys are marked handled and
                // scroll one level of 240 units; other keys are left for other handlers.
                if (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Left || e.Key == Key.Right)
                {
                    e.Handled = true;
                }

                switch (e.Key)
                {
                    case Key.Up:
                        ScrollUp(1);
                        break;
                    case Key.Down:
                        ScrollDown(1);
                        break;
                    case Key.Left:
                        ScrollLeft(1);
                        break;
                    case Key.Right:
                        ScrollRight(1);
                        break;
                    default:
                        return;
                }
            }
        }

        #endregion

        #region Methods

        public void Start()
        {
            _board.KeyDown += Board_KeyDown;
            _board.MouseWheel += OnMouseWheel;
            // PresentationSource is null while the board is not in a window; in that case no hook
            // is installed and tilt is not handled.
            var source = (HwndSource) PresentationSource.FromVisual(_board);
            source?.AddHook(Hook);
        }

        #endregion

        #region Hook

        private IntPtr Hook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_MOUSEHWHEEL)
            {
                // The high word of wParam is the signed tilt amount; the short cast restores its
                // sign.
                int tilt = (short) HIWORD(wParam);

                OnMouseTilt(tilt);
                return new IntPtr(1);
            }
            return IntPtr.Zero;
        }

        #endregion

        #region Win32

        private static int HIWORD(IntPtr ptr)
        {
            // Truncating to 32 bits first lets this work with 64-bit wParam values.
            var val32 = unchecked((int) ptr.ToInt64());
            return ((val32 >> 16) & 0xFFFF);
        }

        private static int LOWORD(IntPtr ptr)
        {
            var val32 = ptr.ToInt32();
            return (val32 & 0xFFFF);
        }

        #endregion

        #region Handler

        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control))
            {
                // A whole number of 120-unit notches steps through the scale levels, e.g. Delta
                // 240 gives ScaleUp(2); partial deltas from finer wheels change the scale
                // continuously.
                if (e.Delta%120 == 0 && e.Delta > 0)
                    ScaleUp(e.Delta/120);
                else if (e.Delta%120 == 0 && e.Delta < 0)
                    ScaleDown(-e.Delta/120);
                else
                    Scale(e.Delta);
            }
            else
            {
                if (e.Delta%120 == 0 && e.Delta > 0)
                    ScrollUp(e.Delta/120);
                else if (e.Delta%120 == 0 && e.Delta < 0)
                    ScrollDown(-e.Delta/120);
                else
                    Scroll(e.Delta);
            }
        }

        private void Scale(double delta)
        {
            var oldScale = _board.ContentScale;
            // Each 120 units add 0.1 to the scale, e.g. Delta 60 adds 0.05; the result is then
            // clamped to the first and last levels.
            delta /= 1200.0; //120.0/10.0

            var newScale = oldScale + delta;
            newScale = newScale < _scaleLevels.First() ? _scaleLevels.First() : newScale;
            newScale = newScale > _scaleLevels.Last() ? _scaleLevels.Last() : newScale;
            _animator.ScaleTo(newScale);
        }

        private void ScaleUp(int level)
        {
            var min = _animator.AutoFitScale;
            var oldScale = _animator.CurrentScale;
            var newScale = oldScale;
            while (level > 0)
            {
                --level;
                var prev = newScale;
                // Picks the next level above the previous one by more than 0.01; FirstOrDefault
                // yields 0 when none exists, which falls back to the largest level, so levels must
                // be positive.
                newScale = _scaleLevels.FirstOrDefault(x => x - 0.01 > prev);
                newScale = newScale > 0 ? newScale : _scaleLevels.Last();
                // Compares against the original scale, so once a step crosses the auto-fit scale
                // every later notch is clamped there too. Example: levels 0.5, 1, 2, auto-fit 1.5
                // and scale 1 give 1.5 rather than 2.
                if (oldScale < min && newScale > min)
                    newScale = min;
            }
            // At or below the auto-fit scale the zoom is not anchored; above it, it is anchored at
            // the mouse position on the board.
            if (oldScale - 0.01 < min || newScale - 0.01 < min)
                _animator.ScaleToAnimatedly(newScale);
            else
                _animator.ScaleToAnimatedly(newScale, Mouse.GetPosition(_board));
        }

        private void ScaleDown(int level)
        {
            var min = _animator.AutoFitScale;
            var oldScale = _animator.CurrentScale;
            var newScale = oldScale;
            while (level > 0)
            {
                --level;
                var prev = newScale;
                // Mirror of ScaleUp: picks the nearest level more than 0.01 below, falls back to
                // the smallest, and stops at the auto-fit scale when crossing it from above.
                newScale = _scaleLevels.LastOrDefault(x => x + 0.01 < prev);
                newScale = newScale > 0 ? newScale : _scaleLevels.First();
                if (oldScale > min && newScale < min)
                    newScale = min;
            }
            if (oldScale - 0.01 <= min || newScale - 0.01 <= min)
                _animator.ScaleToAnimatedly(newScale);
            else
                _animator.ScaleToAnimatedly(newScale, Mouse.GetPosition(_board));
        }

        private void OnMouseTilt(int tilt)
        {
            var canScroll = _bounder.GetCanScroll();
            double deltaX;
            if (tilt < 0)
            {
                // Negative tilt moves content right by at most a tenth of the room on the left.
                // Example: tilt −120 with 500 available gives 12.
                deltaX = System.Math.Min(canScroll.Left, -tilt) / 10.0;
                _animator.MoveTo(_board.ContentOffset + new Vector(deltaX, 0));
            }
            else
            {
                deltaX = System.Math.Min(canScroll.Right, tilt) / 10.0;
                _animator.MoveTo(_board.ContentOffset + new Vector(-deltaX, 0));
            }
        }

        private void Scroll(double delta)
        {
            var canScroll = _bounder.GetCanScroll();
            double deltaY;
            if (delta < 0)
            {
                // A fine wheel delta scrolls a sixth of the delta, after first capping it by the
                // remaining room. Example: delta −60 with 1000 below gives 10, moving content up.
                deltaY = System.Math.Min(canScroll.Bottom, -delta) / 6.0;
                _animator.MoveTo(_board.ContentOffset + new Vector(0, -deltaY));
            }
            else
            {
                deltaY = System.Math.Min(canScroll.Top, delta) / 6.0;
                _animator.MoveTo(_board.ContentOffset + new Vector(0, deltaY));
            }
        }

        private void ScrollUp(int level)
        {
            var canScroll = _bounder.GetCanScroll();
            // Each level moves 240 units, capped by the room above, and the move is animated.
            var deltaY = System.Math.Min(canScroll.Top, level * LevelMagnification);
            _animator.MoveToAnimatedly(_board.ContentOffset + new Vector(0, deltaY));
        }

        private void ScrollDown(int level)
        {
            var canScroll = _bounder.GetCanScroll();
            var deltaY = System.Math.Min(canScroll.Bottom, level * LevelMagnification);
            _animator.MoveToAnimatedly(_board.ContentOffset + new Vector(0, -deltaY));
        }

        private void ScrollLeft(int level)
        {
            var canScroll = _bounder.GetCanScroll();
            var deltaX = System.Math.Min(canScroll.Left, level * LevelMagnification);
            _animator.MoveToAnimatedly(_board.ContentOffset + new Vector(deltaX, 0));
        }

        private void ScrollRight(int level)
        {
            var canScroll = _bounder.GetCanScroll();
            var deltaX = System.Math.Min(canScroll.Right, level * LevelMagnification);
            _animator.MoveToAnimatedly(_board.ContentOffset + new Vector(-deltaX, 0));
        }

        #endregion
    }
}
