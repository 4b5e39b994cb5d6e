/*
 * Turns mouse wheel input on a Board into zooming and panning through the board's
 * BoardZoomAnimator. Ctrl with the wheel zooms: whole notches step between the configured scale
 * levels and stop at the auto-fit scale when a step would cross it, while other deltas change the
 * scale in proportion. The wheel without Ctrl scrolls vertically, and horizontal tilt, read from
 * WM_MOUSEHWHEEL through a window hook, scrolls sideways; every scroll is capped by the distances
 * BoardBoundsCalculator.GetCanScroll reports. Start must be called to attach the wheel handler and
 * the hook. Scale levels are divided by the horizontal DPI factor unless DPI scaling was turned
 * off.
 */
using System.Linq;
using System.Windows;
using Sytazo.Paint.Features.Controls.Navigation.AttractiveSpotTranslator;
using Sytazo.Paint.Framework;
using Sytazo.Windows;

namespace Sytazo.Paint
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Input;
    using Windows;
    using System.Windows.Interop;

    /// <summary>
    ///     wheel缩放手势
    /// </summary>
    public class BoardWheelZoomer
    {
        /// <summary>
        ///     interval per delta=120
        /// </summary>
        private const double PixelPerLine = 40 * 6;

        private readonly BoardBoundsCalculator _boardBoundsCalculator;
        private readonly Board _board;

        private readonly BoardZoomAnimator _boardZoomAnimator;
        private readonly double[] _scaleLevels;
        /// <summary>
        /// Holds whether DPI scaling is on, the DPI the scaled levels were built for, and those
        /// scaled levels.
        /// </summary>
        private (bool isDpiScaleEnabled, ScreenDpiInfo dpi, double[] dpiScaledScaleLevels) _dpiCache;


        /// <summary>
        /// scaleLevels must be non-empty, ascending and positive: First and Last are read as the
        /// minimum and maximum, and 0 stands for "no neighbouring level". An array argument is used
        /// as given, not copied.
        /// </summary>
        public BoardWheelZoomer(Board board, IEnumerable<double> scaleLevels, bool isDpiScaleEnabled = true)
        {
            _board = board;
            _boardBoundsCalculator = new BoardBoundsCalculator(board);
            _boardZoomAnimator = BoardZoomAnimator.GetZoomAnimator(board);
            _scaleLevels = scaleLevels as double[] ?? scaleLevels.ToArray();
            _dpiCache.isDpiScaleEnabled = isDpiScaleEnabled;
        }

        /// <summary>
        /// The scaled levels are rebuilt only when ScreenInfo.Dpi differs from the cached DPI; for
        /// example, a level of 2 with FactorX 1.5 becomes about 1.33.
        /// </summary>
        private double[] DpiScaledScaleLevels
        {
            get
            {
                if (!_dpiCache.isDpiScaleEnabled)
                {
                    return _scaleLevels;
                }
                if (_dpiCache.dpi != ScreenInfo.Dpi)
                {
                    _dpiCache.dpi = ScreenInfo.Dpi;
                    _dpiCache.dpiScaledScaleLevels = _scaleLevels.Select(x => x / ScreenInfo.Dpi.FactorX).ToArray();
                }
                return _dpiCache.dpiScaledScaleLevels;
            }
        }

        private void Board_KeyDown(object sender, KeyEventArgs e)
        {
            if (Keyboard.IsKeyToggled(Key.Scroll))
            {
                if (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Left || e.Key == Key.Right)
                {
                    e.Handled = true;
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
                    }
                }
            }
        }

        /// <summary>
        /// If the board already has an HwndSource, the hook is added now; otherwise it is added on
        /// Loaded, when the source exists.
        /// </summary>
        public void Start()
        {
            _board.MouseWheel += OnMouseWheel;
            if (PresentationSource.FromVisual(_board) is HwndSource src)
            {
                src.AddHook(Hook);
            }
            else
            {
                _board.Loaded += OnBoardLoaded;
            }
        }

        private void OnBoardLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes first so that later Loaded events don't add the hook again.
            _board.Loaded -= OnBoardLoaded;
            (PresentationSource.FromVisual(_board) as HwndSource)?.AddHook(Hook);
        }

        /// <summary>
        /// Only WM_MOUSEHWHEEL is acted on; every other message returns IntPtr.Zero, and handled is
        /// left as it was in both cases.
        /// </summary>
        private IntPtr Hook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            const int WM_MOUSEHWHEEL = 0x020E;
            if (msg == WM_MOUSEHWHEEL)
            {
                // 左(-)右(+)倾斜滚动滚轮 delta=+-120
                var tilt = (short)HIWORD(wParam);

                if (tilt != 0)
                {
                    OnMouseTilt(tilt);
                }

                return new IntPtr(1);
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// The unchecked cast drops the upper 32 bits of a 64-bit wParam, and then bits 16–31 are
        /// taken. For wParam 0xFF880000 the result is 0xFF88, which the caller's short cast turns
        /// into -120.
        /// </summary>
        private static int HIWORD(IntPtr ptr)
        {
            return unchecked((int)ptr.ToInt64()) >> 16 & 65535;
        }

        private static int LOWORD(IntPtr ptr)
        {
            return ptr.ToInt32() & 65535;
        }

        /// <summary>
        /// A delta that is a whole multiple of 120 counts as notches, so 240 becomes two level
        /// steps or two line scrolls; any other delta goes to the proportional Scale or Scroll.
        /// </summary>
        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
            {
                //ctrl + wheel to scale, to select a scale level
                //Ctrl+上滚 缩放放大，Ctrl+下滚 缩放缩小.测量滚轮高度可得每次滚动位置delta是120的倍数，按向下取整。
                if (e.Delta % 120 == 0 && e.Delta > 0)
                {
                    ScaleUp(e.Delta / 120);
                }
                else if (e.Delta % 120 == 0 && e.Delta < 0)
                {
                    ScaleDown(-e.Delta / 120);
                }
                else
                {
                    Scale(e.Delta);
                }
            }
            else
            {
                if (e.Delta % 120 == 0 && e.Delta > 0)
                {
                    ScrollUp(e.Delta / 120);
                }
                else if (e.Delta % 120 == 0 && e.Delta < 0)
                {
                    ScrollDown(-e.Delta / 120);
                }
                else
                {
                    Scroll(e.Delta);
                }
            }
        }

        /// <summary>
        ///     每次缩放可变值
        ///     鼠标滚轮分辨率是 120
        /// </summary>
        private void Scale(double delta)
        {
            var oldScale = _board.ContentScale;
            // Each 120 of delta adds 0.1 to the scale, so a delta of 30 adds 0.025. The result is
            // clamped to the lowest and highest level and applied without animation.
            delta /= 1200;
            //滚动倍率
            var newScale = oldScale + delta;
            var levels = DpiScaledScaleLevels;
            newScale = newScale < levels.First() ? levels.First() : newScale;

            newScale = newScale > levels.Last() ? levels.Last() : newScale;

            _boardZoomAnimator.ScaleTo(newScale);
        }

        /// <summary>
        ///     滚轮 满格使用：递增档滚动，备选 1：(100, 200, 300, 400, 500) 2: ( 100, 250, 500)
        /// </summary>
        private void ScaleUp(int level)
        {
            var autoFitScale = _boardZoomAnimator.AutoFitScale;
            //滚动倍率
            var teminalScale = _boardZoomAnimator.CurrentScale;
            var levels = DpiScaledScaleLevels;

            var newScale = teminalScale;
            // Each step takes the first level more than 0.01 above the previous result; past the
            // top, FirstOrDefault yields 0 and the highest level is used instead. For example,
            // with levels 0.5, 1, 2 and 4, a start of 0.9, auto-fit 1.5 and two notches: the steps
            // are 1, then 2, which crosses 1.5 from below and is replaced by 1.5.
            while (level > 0)
            {
                --level;
                var prev = newScale;
                newScale = levels.FirstOrDefault(x => x - 0.01 > prev);
              
                newScale = newScale > 0 ? newScale : levels.Last();

                if (teminalScale < autoFitScale && newScale > autoFitScale)
                { // 在AutoFit前加deadzone
                    newScale = autoFitScale;
                    break;
                }
            }

            // If either the start or the target is no more than 0.01 above the fit scale, the zoom
            // is anchored on the centre; only when both are above it does the zoom follow the
            // mouse.
            if (teminalScale - 0.01 < autoFitScale || newScale - 0.01 < autoFitScale)
            {   // 以图片中心点放大
                _boardZoomAnimator.ScaleToAnimatedly(newScale);
                return;
            }
            _boardZoomAnimator.ScaleToAnimatedly(newScale, Mouse.GetPosition(_board));
        }

        /// <summary>
        ///     滚轮 满格使用：递减档滚动，备选 1：(100, 200, 300, 400, 500) 2: ( 100, 250, 500)
        /// </summary>
        private void ScaleDown(int level)
        {
            var autoFitScale = _boardZoomAnimator.AutoFitScale;

            var teminalScale = _boardZoomAnimator.CurrentScale;
            //滚动倍率
            var levels = DpiScaledScaleLevels;

            var newScale = teminalScale;
            // Mirror of ScaleUp: each step takes the last level more than 0.01 below, falls back
            // to the lowest level, and stops at auto-fit when coming down across it.
            while (level > 0)
            {
                --level;

                var prev = newScale;
                newScale = levels.LastOrDefault(x => x + 0.01 < prev);
                newScale = newScale > 0 ? newScale : levels.First();
                if (teminalScale > autoFitScale && newScale < autoFitScale)
                { // 在AutoFit后加deadzone
                    newScale = autoFitScale;
                    break;
                }
            }

            // Zooming out is centred whenever the start or the target is at most 0.01 above the
            // fit scale, the boundary value included.
            if (teminalScale - 0.01 <= autoFitScale || newScale - 0.01 <= autoFitScale)
            {   // 以图片中心点缩小
                _boardZoomAnimator.ScaleToAnimatedly(newScale);
                return;
            }
            _boardZoomAnimator.ScaleToAnimatedly(newScale, Mouse.GetPosition(_board));
        }

        /// <summary>
        ///     每次滚动可变值
        ///     鼠标滚轮分辨率是 120
        /// </summary>
        private void OnMouseTilt(int tilt)
        {
            // A negative tilt moves the content right, revealing its left side. The distance is
            // the smaller of the remaining limit and the raw tilt, divided by 10, so a -120 tilt
            // moves at most 12 units and never more than a tenth of the room left. The move is
            // immediate, not animated.
            var limit = _boardBoundsCalculator.GetCanScroll();
            if (tilt < 0)
            {
                //Left
                var move = Math.Min(limit.Left, -tilt) / 10;

                _boardZoomAnimator.MoveTo(_board.ContentOffset + new Vector(move, 0));
            }
            else
            {
                //Right
                var move = Math.Min(limit.Right, tilt) / 10;

                _boardZoomAnimator.MoveTo(_board.ContentOffset + new Vector(-move, 0));
            }
        }

        /// <summary>
        ///     每次滚动可变值
        ///     鼠标滚轮分辨率是 120
        /// </summary>
        private void Scroll(double delta)
        {
            // A non-notch delta moves a sixth of the smaller of the delta and the remaining limit;
            // for example, -40 moves the content up by about 6.67 when enough room is left below.
            var limit = _boardBoundsCalculator.GetCanScroll();
            if (delta < 0)
            {
                //Down
                var move = Math.Min(limit.Bottom, -delta) / 6;

                _boardZoomAnimator.MoveTo(_board.ContentOffset + new Vector(0, -move));
            }
            else
            {
                //Up
                var move = Math.Min(limit.Top, delta) / 6;

                _boardZoomAnimator.MoveTo(_board.ContentOffset + new Vector(0, move));
            }
        }

        /// <summary>
        ///     滚轮满格滚动
        ///     鼠标滚轮分辨率是 120
        /// </summary>
        private void ScrollUp(int level)
        {
            var limit = _boardBoundsCalculator.GetCanScroll();
            // Each notch asks for PixelPerLine, so three notches ask for 720; the move is cut to
            // limit.Top if that is smaller, then animated.
            var move = Math.Min(limit.Top, level * PixelPerLine);

            _boardZoomAnimator.MoveToAnimatedly(_board.ContentOffset + new Vector(0, move));
        }

        /// <summary>
        ///     滚轮满格滚动
        ///     鼠标滚轮分辨率是 120
        /// </summary>
        private void ScrollDown(int level)
        {
            var limit = _boardBoundsCalculator.GetCanScroll();
            var move = Math.Min(limit.Bottom, level * PixelPerLine);
            // Math.Min yields NaN when limit.Bottom is NaN. The exception carries the slide
            // bounds, scroll limits and slide size, so the NaN can be traced instead of animated
            // to.
            if (double.IsNaN(move))
            {
                var rect = _board.CurrentSlide.GetVisibleBoundsWithAllElements();
                throw new ArgumentException($"Can not do MoveToAnimatedly with value is double.NaN. BoardName={_board.Name}. CurrentSlideBoundsWithAllElements={rect};GetCanScroll={limit};CurrentSlideSize={_board.CurrentSlide.Width},{_board.CurrentSlide.Height}", "value");
            }
            _boardZoomAnimator.MoveToAnimatedly(_board.ContentOffset + new Vector(0, -move));
        }

        /// <summary>
        ///     滚轮满格滚动
        ///     鼠标滚轮分辨率是 120
        /// </summary>
        private void ScrollLeft(int level)
        {
            var limit = _boardBoundsCalculator.GetCanScroll();
            var move = Math.Min(limit.Left, level * PixelPerLine);

            _boardZoomAnimator.MoveToAnimatedly(_board.ContentOffset + new Vector(move, 0));
        }

        /// <summary>
        ///     滚轮满格滚动
        ///     鼠标滚轮分辨率是 120
        /// </summary>
        private void ScrollRight(int level)
        {
            var limit = _boardBoundsCalculator.GetCanScroll();
            var move = Math.Min(limit.Right, level * PixelPerLine);

            _boardZoomAnimator.MoveToAnimatedly(_board.ContentOffset + new Vector(-move, 0));
        }
    }
}
