/*
 * Keeps the scroll bar state for a Board in step with its zoom and pan, and turns scroll bar moves
 * back into pans. Changes to ContentScale and ContentOffset reach OnScaleChanged and
 * OnOffsetChanged directly through property descriptors. Size changes, slide switches and slide
 * bounds changes reach the same handlers through InvalidateState, which batches them into one
 * dispatcher pass. Both handlers read the content region from ChildrenBounds, a cache of the
 * Viewbox child's rectangle joined with the current slide's element bounds. They publish bar
 * visibility, viewport sizes and offsets through PropertyChanged; an offset runs from 0 to 1 as
 * the view crosses the overflow.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Mathematics;

namespace Sytazo.Paint
{
    public class BoardScrollBarDataContext :  INotifyPropertyChanged
    {
        readonly Board _board;
        /// <summary>
        /// Offsets computed in OnOffsetChanged must lie strictly inside ±65536; anything outside
        /// that range, including the infinities from a zero denominator, is replaced with 0.
        /// </summary>
        private const double OffsetRange = 65536;
        /// <summary>
        /// A bar is shown only when the scaled content overflows the viewport by more than this
        /// many units, so rounding noise of a unit or less keeps it hidden.
        /// </summary>
        private const double ErrorValue = 1;
        public BoardScrollBarDataContext(Board board)
        {
            _board = board;
            // The watcher reports slide bounds changes to OnSlideVisualBoundsChanged once Watch
            // has started it.
            var sp = new SlideVisualBoundsWatcher(board, OnSlideVisualBoundsChanged);
            sp.Watch();
            // Watching starts at once, so a board that is already loaded is covered; OnBoardLoaded
            // finds the flag set and skips.
            WatchProperties(true);
            _board.SizeChanged += OnSizeChanged;
            _board.Loaded += OnBoardLoaded;
            // Unloaded drops the descriptor subscriptions; the next Loaded restores them and
            // queues a refresh, because scale or offset may have changed while nothing was
            // listening.
            _board.Unloaded += (sender, e) => WatchProperties(false);

            _board.CurrentSlideChanging += OnCurrentSlideChanging;
            _board.CurrentSlideChanged += OnCurrentSlideChanged;
        }

        /// <summary>
        /// Toggles the descriptor subscriptions only when the requested state differs from the
        /// current one, so each AddValueChanged is paired with exactly one RemoveValueChanged.
        /// </summary>
        private void WatchProperties(bool watch)
        {
            if (watch == _isWatchingProperties)
            {
                return;
            }

            _isWatchingProperties = watch;
            var scale = DependencyPropertyDescriptor.FromProperty(Board.ContentScaleProperty, typeof(Board));
            var offset = DependencyPropertyDescriptor.FromProperty(Board.ContentOffsetProperty, typeof(Board));
            if (watch)
            {
                scale.AddValueChanged(_board, OnScaleChanged);
                offset.AddValueChanged(_board, OnOffsetChanged);
            }
            else
            {
                scale.RemoveValueChanged(_board, OnScaleChanged);
                offset.RemoveValueChanged(_board, OnOffsetChanged);
            }
        }

        private void OnBoardLoaded(object sender, RoutedEventArgs e)
        {
            if (_isWatchingProperties)
            {
                return;
            }

            WatchProperties(true);
            InvalidateState();
        }

        /// <summary>
        /// The watcher's bounds replace the cached region directly, and the setter marks that
        /// region valid; a refresh is then queued.
        /// </summary>
        private void OnSlideVisualBoundsChanged(Rect oldBounds, Rect newBounds)
        {
            ChildrenBounds = newBounds;
            InvalidateState();
        }

        /// <summary>
        /// Merges bursts of invalidations into one UpdateState at Loaded priority, which runs after
        /// layout. Requests made before that UpdateState runs are dropped, because the flag is
        /// still set.
        /// </summary>
        private void InvalidateState()
        {
            if (_isInvalidated)
            {
                return;
            }

            _isInvalidated = true;
            _board.Dispatcher.BeginInvoke((Action)UpdateState, DispatcherPriority.Loaded);
        }

        private void UpdateState()
        {
            //状态依赖：inkCanvas.Margin，折叠菜单栏时，margin需要等另一个dispatcher逻辑处理后才会执行
            OnScaleChanged(null, null);
            // 状态依赖：上面的set ContentScale，需要等另一个dispatcher逻辑处理后才会执行
            _board.Dispatcher.BeginInvoke((Action)(()=>OnOffsetChanged(null, null)), DispatcherPriority.Loaded);
          
            // The flag is cleared only after the offset pass has been queued, so an invalidation
            // raised while that pass is pending queues a fresh update.
            _isInvalidated = false;
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            InvalidateState();
        }

        /// <summary>
        /// Key for the region cache: the child-size rectangle from which the region was last
        /// computed.
        /// </summary>
        private Rect _childrenBoundsCache = new Rect(new Size());
        private Size ParentSize => _board.Viewbox.DesiredSize;
        private Size ChildSize => _board.Viewbox.Child.DesiredSize;
        private Vector BoardOffset => _board.Viewbox.BoardOffset;
        /// <summary>
        /// Region the scroll math treats as the content: the Viewbox child's rectangle at the
        /// origin joined with each element's transformed bounds. It is recomputed only when no
        /// valid value exists or the child size has moved by more than 0.00001. For example, a
        /// child of 800×600 with an element at (-100, 50, 200, 100) gives (-100, 0, 900, 600).
        /// </summary>
        private Rect ChildrenBounds 
        {
            get
            {
                var rect = new Rect(ChildSize);
                if (!_isAttached || !Nearly.Equals(_childrenBoundsCache, rect, 0.00001))
                {
                    _childrenBoundsCache = rect;
                    var all =  rect;
                    foreach (Element element in _board.CurrentSlide.Elements)
                    {
                        all.Union(element.TransformedBounds());
                    }
                    _childrenRegionCache = all;
                    _isAttached = true;
                }
                return _childrenRegionCache;
            }
            // An assigned region stays in use until the child size differs from
            // _childrenBoundsCache; the getter then recomputes the region and discards the
            // assigned one.
            set
            { 
                _childrenRegionCache = value;
                _isAttached = true; // 移动后，意味着滚动条数据是合理的，不需要再计算
            }
        }

        private Rect _childrenRegionCache;
        private bool _isInvalidated;
        /// <summary>
        /// True once _childrenRegionCache holds a usable region, whether it was computed or
        /// assigned.
        /// </summary>
        private bool _isAttached;
        private bool _isWatchingProperties;

        private void OnCurrentSlideChanging(object sender, RoutedPropertyChangedEventArgs<Slide> e)
        {
            // Recorded before the switch, while the scale can still be compared with the old
            // slide's fit factor. Fit mode means AutoFit fitting, or ResizeFit with the scale within 0.01
            // of the fit factor.
            this._fitMode = _board.ContentFitting == FittingMode.AutoFit || (_board.ContentFitting == FittingMode.ResizeFit && Nearly.Equals(_board.ContentScale, _board.Viewbox.AutoFitScaleFactor, 0.01));
        }

        private void OnCurrentSlideChanged(object sender, RoutedPropertyChangedEventArgs<Slide> e)
        {
            // Forces layout so that the Viewbox's fit factor and center offsets reflect the new
            // slide before they are read.
            _board.Viewbox.UpdateLayout();
            
            if (_fitMode)
            {
                _board.ContentScale = _board.Viewbox.AutoFitScaleFactor;
                _board.ContentOffset = _board.Viewbox.AutoFitCenterOffset;
                // Switched to AutoFit fitting so the next slide change fits again.
                _board.ContentFitting = FittingMode.AutoFit;
            }
            else
            {
                // Outside fit mode the scale is kept and only the content is recentred.
                _board.ContentOffset = _board.Viewbox.AutoCenterOffset;
            }
            InvalidateState();
        }

        /// <summary>
        /// Overflow is the scaled content size minus the viewport; the viewport size is the
        /// viewport divided by that overflow, the same unit the offsets use. For example, width
        /// 1000 at scale 2 in an 800-wide viewport overflows by 1200, which gives 800 / 1200 ≈
        /// 0.67. The sender and args are ignored, so UpdateState can call it with nulls.
        /// </summary>
        private void OnScaleChanged(object sender, EventArgs e)
        {
            var scale = _board.ContentScale; //zoom percent
            var parentSize = ParentSize; // container size
            var childInfo = ChildrenBounds;

            var horOffset = childInfo.Width * scale - parentSize.Width;

            var verOffset = childInfo.Height * scale - parentSize.Height;

            if (horOffset > ErrorValue)
            {
                IsHorizontalScrollBarValid = true;
                HorizontalViewportSize = parentSize.Width / horOffset;
            }
            else
            {
                // A hidden bar keeps its last viewport size.
                IsHorizontalScrollBarValid = false;
            }


            if (verOffset > ErrorValue)
            {
                IsVerticalScrollBarValid = true;
                VerticalViewportSize = parentSize.Height / verOffset;
            }
            else
            {
                IsVerticalScrollBarValid = false;
            }


        }

        /// <summary>
        /// Converts ContentOffset, taken relative to BoardOffset, into a fraction of the overflow.
        /// The value is 0 when the region's left edge sits at the viewport's left and 1 when its
        /// right edge sits at the viewport's right. For example, region X -100 and width 900 at
        /// scale 2 become X -200 and width 1800; with an 800-wide viewport and a relative offset of
        /// -600, the value is (200 + 600) / 1000 = 0.8.
        /// </summary>
        private void OnOffsetChanged(object sender, EventArgs e)
        {
            // Skips reentry while this method is itself assigning the offsets.
            if (_isRaisePropertyChanged)
            {
                return;
            }
            var scale = _board.ContentScale; //zoom percent

       
            var contentOffset = _board.ContentOffset - BoardOffset;
            var boardInfo = ChildrenBounds;
            // Rect.Scale multiplies both position and size, so the region is now in scaled units.
            boardInfo.Scale(scale, scale);
            var parentSize = ParentSize; // container size，e.g. 屏幕的宽高

            double horValue = (-boardInfo.X - contentOffset.X) / (boardInfo.Width - parentSize.Width);
            double verValue = (-boardInfo.Y - contentOffset.Y) / (boardInfo.Height - parentSize.Height);

            try
            {
                // While this flag is set, the offset setters below store the value and notify, but
                // don't write ContentOffset.
                _isRaisePropertyChanged = true;
                // NaN comes from 0 / 0 when the region exactly fills the viewport, and a non-zero
                // numerator over zero fails the range test; both cases become 0.
                bool IsValudOffset(double value) => !double.IsNaN(value) && value < OffsetRange && value > -OffsetRange;
                HorizontalOffset = IsValudOffset(horValue) ? horValue : 0;
                VerticalOffset = IsValudOffset(verValue) ? verValue : 0;
            }
            finally
            {
                _isRaisePropertyChanged = false;
            }
        }

        /// <summary>
        /// These setters raise PropertyChanged only when the value actually changes.
        /// </summary>
        public bool IsHorizontalScrollBarValid
        {
            get => _isHorizontalScrollBarValid;
            set
            {
                if (value == _isHorizontalScrollBarValid) return;
                _isHorizontalScrollBarValid = value;
                OnPropertyChanged(nameof(IsHorizontalScrollBarValid));
            }
        }
        public bool IsVerticalScrollBarValid
        {
            get => _isVerticalScrollBarValid;
            set
            {
                if (value == _isVerticalScrollBarValid) return;
                _isVerticalScrollBarValid = value;
                OnPropertyChanged(nameof(IsVerticalScrollBarValid));
            }
        }

        public double HorizontalViewportSize
        {
            get => _horizontalViewportSize;
            set
            {
                if (value.Equals(_horizontalViewportSize)) return;
                _horizontalViewportSize = value;
                OnPropertyChanged(nameof(HorizontalViewportSize));
            }
        }
        public double VerticalViewportSize
        {
            get => _verticalViewportSize;
            set
            {
                if (value.Equals(_verticalViewportSize)) return;
                _verticalViewportSize = value;
                OnPropertyChanged(nameof(VerticalViewportSize));
            }
        }

        /// <summary>
        /// A value set from outside is turned back into a pan: ContentOffset.X = value × (viewport
        /// − scaled width) + BoardOffset.X − scaled X, with Y kept. Continuing the example above,
        /// 0.8 × (800 − 1800) + 200 gives the relative offset −600.
        /// </summary>
        public double HorizontalOffset
        {
            get => _horizontalOffset;
            set
            {
                if (value.Equals(_horizontalOffset)) return;
                _horizontalOffset = value;
                if (!_isRaisePropertyChanged)
                {
                    // positionX: boundsInfo & viewbox; Scale; ContentOffSet
                    var viewport = ParentSize;
                    // Writing ContentOffset reaches OnOffsetChanged through the descriptor
                    // subscription, which recomputes this property; the equality check at the top
                    // ends the round trip when the same value comes back.
                    _board.ContentOffset = new Vector(value * (viewport.Width - ChildrenBounds.Width * _board.ContentScale) + BoardOffset.X - ChildrenBounds.X * _board.ContentScale,
                        _board.ContentOffset.Y);
                }
                OnPropertyChanged(nameof(HorizontalOffset));
            }
        }
        /// <summary>
        /// Vertical counterpart of HorizontalOffset; it changes only ContentOffset.Y.
        /// </summary>
        public double VerticalOffset
        {
            get => _verticalOffset;
            set
            {
                if (value.Equals(_verticalOffset)) return;
                _verticalOffset = value;
                if (!_isRaisePropertyChanged)
                {
                    var viewport = ParentSize;
                    _board.ContentOffset = new Vector(_board.ContentOffset.X, value * (viewport.Height - ChildrenBounds.Height * _board.ContentScale) + BoardOffset.Y - ChildrenBounds.Y * _board.ContentScale);
                }
                OnPropertyChanged(nameof(VerticalOffset));
            }
        }



        #region private fields



        private bool _isHorizontalScrollBarValid;
        private bool _isVerticalScrollBarValid;
        private double _horizontalOffset;
        private double _verticalOffset;
        private bool _isRaisePropertyChanged;
        /// <summary>
        /// Captured in OnCurrentSlideChanging and consumed in OnCurrentSlideChanged.
        /// </summary>
        private bool _fitMode;
        private double _horizontalViewportSize;
        private double _verticalViewportSize;

        #endregion
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Callers pass the property name explicitly; the CallerMemberName default applies only
        /// when the name is omitted.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
