/*
 * Acts as a bindable model for the board's horizontal and vertical scroll bars, translating
 * between the board's ContentScale and ContentOffset and normalised scroll positions. Changes
 * arrive from value-changed handlers on those two properties, from size changes, and from a slide
 * visual bounds watcher that feeds ChildrenBounds. Size and bounds changes go through
 * InvalidateState, which coalesces them into one deferred UpdateState. Writing HorizontalOffset or
 * VerticalOffset from a bound scroll bar moves ContentOffset, and the _isScrollingBars flag stops
 * the resulting offset change from being written back into the board.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint
{
    public class BoardScrollBarDataContext : INotifyPropertyChanged
    {
        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Fields

        private readonly Board _board;

        private bool _isHorizontalScrollBarValid;
        private bool _isVerticalScrollBarValid;

        private double _horizontalOffset;
        private double _verticalOffset;

        /// <summary>
        /// Set while OnOffsetChanged writes the offset properties, so their setters do not push the
        /// value back into ContentOffset, and so re-entry into the handler is ignored.
        /// </summary>
        private bool _isScrollingBars;

        private double _horizontalViewportSize;
        private double _verticalViewportSize;

        /// <summary>
        /// True while an UpdateState is queued; further invalidations made before it runs are
        /// dropped.
        /// </summary>
        private bool _isStateUpdateRequired;
        /// <summary>
        /// Once true, ChildrenBounds returns the cached rectangle; it is set by the first
        /// computation or by the watcher callback.
        /// </summary>
        private bool _isChildrenBoundsValid;

        private Rect _childrenBounds;

        /// <summary>
        /// Tracks whether the value-changed handlers are registered, so attach and detach are
        /// idempotent across repeated Loaded and Unloaded events.
        /// </summary>
        private bool _isWatchingProperties;

        #endregion

        #region Constructors

        public BoardScrollBarDataContext(Board board)
        {
            _board = board;

            var watcher = new SlideVisualBoundsWatcher(
                board,
                OnSlideVisualBoundsChanged);

            watcher.Watch();

            // Handlers are attached immediately, so on the first load OnBoardLoaded finds the flag
            // already set and skips.
            AttachPropertyHandlers();

            _board.SizeChanged += OnSizeChanged;
            _board.Loaded += OnBoardLoaded;
            _board.Unloaded += OnBoardUnloaded;
        }

        #endregion

        #region Methods

        private void OnSlideVisualBoundsChanged(Rect oldBounds, Rect newBounds)
        {
            ChildrenBounds = newBounds;
            InvalidateState();
        }

        private void InvalidateState()
        {
            if (_isStateUpdateRequired)
                return;

            _isStateUpdateRequired = true;
            // Deferred to Loaded priority so that several bounds or size changes in the same pass
            // produce a single update.
            _board.Dispatcher.BeginInvoke(
                (Action)UpdateState,
                DispatcherPriority.Loaded);
        }

        private void UpdateState()
        {
            OnScaleChanged(null, null);
            // Offsets are recomputed in a further Loaded-priority pass, after the viewport sizes.
            _board.Dispatcher.BeginInvoke((Action)(() => OnOffsetChanged(null, null)), DispatcherPriority.Loaded);

            _isStateUpdateRequired = false;
        }

        private void AttachPropertyHandlers()
        {
            if (_isWatchingProperties)
                return;

            _isWatchingProperties = true;

            // Handlers added through DependencyPropertyDescriptor.AddValueChanged stay registered
            // until RemoveValueChanged is called, which is why OnBoardUnloaded detaches them.
            DependencyPropertyDescriptor
                .FromProperty(Board.ContentScaleProperty, typeof(Board))
                .AddValueChanged(_board, OnScaleChanged);

            DependencyPropertyDescriptor
                .FromProperty(Board.ContentOffsetProperty, typeof(Board))
                .AddValueChanged(_board, OnOffsetChanged);
        }

        private void DetachPropertyHandlers()
        {
            if (!_isWatchingProperties)
                return;

            _isWatchingProperties = false;

            DependencyPropertyDescriptor
                .FromProperty(Board.ContentScaleProperty, typeof(Board))
                .RemoveValueChanged(_board, OnScaleChanged);

            DependencyPropertyDescriptor
                .FromProperty(Board.ContentOffsetProperty, typeof(Board))
                .RemoveValueChanged(_board, OnOffsetChanged);
        }

        #endregion

        #region Eventhandlers

        private void OnBoardLoaded(object sender, RoutedEventArgs e)
        {
            // Reattaches after an unload and forces a refresh, since scale and offset changes made
            // while detached were not observed.
            if (_isWatchingProperties)
                return;

            AttachPropertyHandlers();
            InvalidateState();
        }

        private void OnBoardUnloaded(object sender, RoutedEventArgs e)
        {
            DetachPropertyHandlers();
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            InvalidateState();
        }

        private void OnScaleChanged(object sender, EventArgs e)
        {
            var scale = _board.ContentScale;

            // Viewport size is the visible width divided by the width of scaled content that lies
            // beyond the view. Example: a view of 500 and content of 1000 at scale 1 give 500 /
            // 500 = 1.
            var hViewportSize = _board.Viewbox.DesiredSize.Width /
                                (ChildrenBounds.Width * scale - _board.Viewbox.DesiredSize.Width);
            var vViewportSize = _board.Viewbox.DesiredSize.Height /
                                (ChildrenBounds.Height * scale - _board.Viewbox.DesiredSize.Height);

            // Content that fits gives a zero or negative denominator, and so a negative or
            // infinite ratio; NaN fails both comparisons. All of these mark the bar invalid and
            // keep the last viewport size.
            if (hViewportSize > 0 && hViewportSize < 65536)
            {
                IsHorizontalScrollBarValid = true;
                HorizontalViewportSize = hViewportSize;
            }
            else
                IsHorizontalScrollBarValid = false;

            if (vViewportSize > 0 && vViewportSize < 65536)
            {
                IsVerticalScrollBarValid = true;
                VerticalViewportSize = vViewportSize;
            }
            else
                IsVerticalScrollBarValid = false;
        }

        private void OnOffsetChanged(object sender, EventArgs e)
        {
            if (_isScrollingBars)
                return;

            var scale = _board.ContentScale;

            var offset = (_board.ContentOffset - _board.Viewbox.BoardOffset);
            var bounds = ChildrenBounds;
            bounds.Scale(scale, scale);

            var desiredSize = _board.Viewbox.DesiredSize;

            // Position is the fraction of the scrollable width already scrolled past. Example:
            // scaled bounds X 0 and width 1000, a view of 500, and offset X −250 give 250 / 500 =
            // 0.5. When content exactly fits, 0/0 yields NaN, which is replaced by 0.
            var offsetX = (-bounds.X - offset.X) / (bounds.Width - desiredSize.Width);
            var offsetY = (-bounds.Y - offset.Y) / (bounds.Height - desiredSize.Height);

            try
            {
                // The flag keeps the setters from writing ContentOffset back; the finally block
                // clears it even if a PropertyChanged handler throws.
                _isScrollingBars = true;
                HorizontalOffset = double.IsNaN(offsetX) ? 0 : offsetX;
                VerticalOffset = double.IsNaN(offsetY) ? 0 : offsetY;
            }
            finally
            {
                _isScrollingBars = false;
            }
        }

        #endregion

        #region Properties

        public bool IsHorizontalScrollBarValid
        {
            get { return _isHorizontalScrollBarValid; }
            set
            {
                if (value == _isHorizontalScrollBarValid) return;

                _isHorizontalScrollBarValid = value;
                OnPropertyChanged();
            }
        }

        public bool IsVerticalScrollBarValid
        {
            get { return _isVerticalScrollBarValid; }
            set
            {
                if (value == _isVerticalScrollBarValid) return;

                _isVerticalScrollBarValid = value;
                OnPropertyChanged();
            }
        }

        public double HorizontalViewportSize
        {
            get { return _horizontalViewportSize; }
            set
            {
                if (value.Equals(_horizontalViewportSize)) return;

                _horizontalViewportSize = value;
                OnPropertyChanged();
            }
        }

        public double VerticalViewportSize
        {
            get { return _verticalViewportSize; }
            set
            {
                if (value.Equals(_verticalViewportSize)) return;

                _verticalViewportSize = value;
                OnPropertyChanged();
            }
        }

        public double HorizontalOffset
        {
            get { return _horizontalOffset; }
            set
            {
                if (value.Equals(_horizontalOffset)) return;

                _horizontalOffset = value;

                if (!_isScrollingBars)
                {
                    // Inverse of the formula in OnOffsetChanged. Example: value 0.5 with a view of
                    // 500, content width 1000 at X 0, scale 1 and BoardOffset 0 gives
                    // ContentOffset.X −250. The vertical coordinate is left unchanged.
                    _board.ContentOffset = new Vector(
                        value * (_board.Viewbox.DesiredSize.Width - ChildrenBounds.Width * _board.ContentScale) +
                        _board.Viewbox.BoardOffset.X -
                        ChildrenBounds.X * _board.ContentScale,
                        _board.ContentOffset.Y);
                }

                OnPropertyChanged();
            }
        }

        public double VerticalOffset
        {
            get { return _verticalOffset; }
            set
            {
                if (value.Equals(_verticalOffset)) return;

                _verticalOffset = value;

                if (!_isScrollingBars)
                {
                    // The same inverse mapping on the vertical axis, keeping the horizontal
                    // offset.
                    _board.ContentOffset = new Vector(
                        _board.ContentOffset.X,
                        value * (_board.Viewbox.DesiredSize.Height - ChildrenBounds.Height * _board.ContentScale) +
                        _board.Viewbox.BoardOffset.Y -
                        ChildrenBounds.Y * _board.ContentScale);
                }

                OnPropertyChanged();
            }
        }

        private Rect ChildrenBounds
        {
            get
            {
                if (!_isChildrenBoundsValid)
                {
                    // Computed lazily when the watcher has not yet supplied bounds: the viewbox
                    // child's desired size at the origin, unioned with every element's transformed
                    // bounds on the current slide.
                    var childrenBounds = new Rect(_board.Viewbox.Child.DesiredSize);
                    foreach (var element in _board.CurrentSlide.Elements)
                    {
                        childrenBounds.Union(element.TransformedBounds());
                    }
                    _childrenBounds = childrenBounds;
                    _isChildrenBoundsValid = true;
                }

                return _childrenBounds;
            }
            set
            {
                // Values from the watcher replace the cache and mark it valid; no code here clears
                // the flag.
                _childrenBounds = value;
                _isChildrenBoundsValid = true;
            }
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
