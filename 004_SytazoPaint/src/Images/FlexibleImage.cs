/*
 * Draws an image file at a decode resolution matched to its device-scaled render size and Viewbox
 * crop, going through a shared bitmap cache pool. Setting FileName stores the file in a private
 * field and then clears the property again. A static loop per dispatcher polls the watched images
 * and asks for a new decode when a rendered size changes. Small changes wait on a DispatcherTimer,
 * while forced requests or growth past double the last size decode at once on a worker thread. The
 * last bitmap is kept by weak reference, so a redraw after unload can reuse it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using Sytazo.Linq;
using Sytazo.Mathematics;
using Sytazo.Windows.Media;

namespace Sytazo.Paint.Images
{
[SuppressMessage("Usage", "CC0021:Use nameof")]
public class FlexibleImage : FrameworkElement
{
	#region 字段

	/// <summary>
	/// Images being polled, keyed by dispatcher. An entry for a dispatcher means a watch loop is
	/// already running for it.
	/// </summary>
	private static readonly ConcurrentDictionary<Dispatcher, HashSet<FlexibleImage>> WatchingImages
		= new ConcurrentDictionary<Dispatcher, HashSet<FlexibleImage>>();

	private static readonly BitmapCachePool Pool = new BitmapCachePool();

	/// <summary>
	/// One-shot debounce timer for reloads after small size changes; its interval follows
	/// ReloadDelay.
	/// </summary>
	private readonly DispatcherTimer _timer;
	private Size _lastWatchedSize;
	private bool _isLoading;
	private FileInfo _file;
	/// <summary>
	/// Snapshot taken by InvalidateRender. OnRender draws the weakly held bitmap while it is still
	/// alive and no current image exists.
	/// </summary>
	private (WeakReference<BitmapSource> Image, Size NaturalSize, Size ActualSize) _cachedBitmapInfo;

	private BitmapSource _targetImage;
	private Size _naturalSize;
	private Size _lastImageSize;
	/// <summary>
	/// Desired size at the last decode, which RequireRender compares against. It is default after
	/// clearing, or after a decode that ran while the element was not loaded.
	/// </summary>
	private Size _lastDesiredImageSize;
	private bool _isUpdating;
	/// <summary>
	/// Copy of RenderingMode taken on load and on each watch pass; OnUnloaded and OnRender read
	/// this copy.
	/// </summary>
	private BitmapRenderingMode _renderingModeDuringLoad;
	private bool _isRendering;
	/// <summary>
	/// Set on unload and cleared when the element loads again with a mode other than Never. The
	/// deferred cleanup in OnUnloaded runs only while it is still set.
	/// </summary>
	private bool _isDestroying;

	#endregion

	#region 依赖属性

	public static readonly DependencyProperty FileNameProperty = DependencyProperty.Register(
			"FileName", typeof (string), typeof (FlexibleImage),
			new FrameworkPropertyMetadata(
				string.Empty,
				FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender,
				(d, e) => {
					var self = (FlexibleImage) d;
					var path = (string) e.NewValue;

					// Null or empty is ignored. This includes the ClearValue below resetting the
					// property to its empty default, so clearing never drops the current file.
					if (string.IsNullOrEmpty(path)) return;

					self._file = new FileInfo(path);

					// A missing file throws after _file has already been replaced and before the
					// render state is cleared.
					try {
						if (!self._file.Exists)
							throw new FileNotFoundException("Specified file not found for FlexibleImage.", self._file.FullName);

						Pool.GetImageSize(self._file.FullName);
					}
					finally {
						// The property is always reset, even on failure, so the same path can be
						// assigned again and still raise this callback; the file itself stays in
						// _file.
						self.ClearValue(FileNameProperty);
					}

					self.ClearRenderState();

					// When already loaded, the image joins the dispatcher's watch loop or starts
					// one; the returned task is discarded.
					if (self.IsLoaded) {
						self._isRendering = true;
						_ = WatchRenderSizeAsync(self);
					}
				}
			)
		);


	/// <summary>
	/// Changing the delay retimes the debounce timer. The watch loop also reads it on each pass and
	/// takes the smallest delay among the watched images.
	/// </summary>
	public static readonly DependencyProperty ReloadDelayProperty = DependencyProperty.Register(
			"ReloadDelay", typeof (TimeSpan), typeof (FlexibleImage),
			new PropertyMetadata(TimeSpan.FromSeconds(0.25), (d, e) => {
				((FlexibleImage) d)._timer.Interval = (TimeSpan) e.NewValue;
			})
		);


	/// <summary>
	/// Inherited down the tree, so a container can set the mode for all images inside it.
	/// </summary>
	public static readonly DependencyProperty RenderingModeProperty = DependencyProperty.RegisterAttached(
			"RenderingMode", typeof (BitmapRenderingMode), typeof (FlexibleImage),
			new FrameworkPropertyMetadata(
				BitmapRenderingMode.WhenArranged,
				FrameworkPropertyMetadataOptions.Inherits
			)
		);


	/// <summary>
	/// Size used in place of the render size for a LoadForClearer render while the element is not
	/// loaded; Size.Empty turns that path off.
	/// </summary>
	public static readonly DependencyProperty OutOfTreeSizeProperty = DependencyProperty.RegisterAttached(
			"OutOfTreeSize", typeof (Size), typeof (FlexibleImage),
			new FrameworkPropertyMetadata(
				Size.Empty,
				FrameworkPropertyMetadataOptions.Inherits
			)
		);


	public static readonly DependencyProperty ViewboxProperty = TileBrush.ViewboxProperty.AddOwner(
			typeof (FlexibleImage),
			new FrameworkPropertyMetadata(
				new Rect(0, 0, 1, 1), FrameworkPropertyMetadataOptions.AffectsRender,
				(o, args) => {
					var self = (FlexibleImage) o;
					self.ClearRenderState();

					// Clamps the rect into the unit square: X and Y go into 0..1, and width and
					// height are cut to what remains. For example, (0.5, 0.8, 1, 1) becomes (0.5,
					// 0.8, 0.5, 0.2).
					var value = (Rect) args.NewValue;
					var left = Math.Max(value.X, 0);
					var top = Math.Max(value.Y, 0);
					left = Math.Min(left, 1);
					top = Math.Min(top, 1);
					var width = Math.Min(value.Width, 1 - left);
					var height = Math.Min(value.Height, 1 - top);

					// If the clamped rect differs, assigning it re-enters this callback once.
					// Clamping it again gives the same rect, so the recursion stops there.
					self.Viewbox = new Rect(left, top, width, height);

					if (self.IsLoaded)
						self._isRendering = true;
				}
			)
		);

	public static readonly RoutedEvent ReloadingEvent = EventManager.RegisterRoutedEvent(
		"Reloading", RoutingStrategy.Direct, typeof (RoutedEventHandler), typeof (FlexibleImage));

	public static readonly RoutedEvent ReloadedEvent = EventManager.RegisterRoutedEvent(
		"Reloaded", RoutingStrategy.Direct, typeof (RoutedEventHandler), typeof (FlexibleImage));

	event RoutedEventHandler Reloading
	{
		add { AddHandler(ReloadingEvent, value); }
		remove { RemoveHandler(ReloadingEvent, value); }
	}

	event RoutedEventHandler Reloaded
	{
		add { AddHandler(ReloadedEvent, value); }
		remove { RemoveHandler(ReloadedEvent, value); }
	}

	/// <summary>
	/// Device pixel snapping is on by default for this element.
	/// </summary>
	static FlexibleImage()
	{
		SnapsToDevicePixelsProperty.OverrideMetadata(
			typeof (FlexibleImage),
			new FrameworkPropertyMetadata(true)
		);
	}

	public static void SetRenderingMode(DependencyObject element, BitmapRenderingMode value)
		=> element.SetValue(RenderingModeProperty, value);

	public static BitmapRenderingMode GetRenderingMode(DependencyObject element)
		=> (BitmapRenderingMode) element.GetValue(RenderingModeProperty);

	public static void SetOutOfTreeSize(DependencyObject element, Size value)
		=> element.SetValue(OutOfTreeSizeProperty, value);

	public static Size GetOutOfTreeSize(DependencyObject element)
		=> (Size) element.GetValue(OutOfTreeSizeProperty);

	public string FileName
	{
		get { return (string) GetValue(FileNameProperty); }
		set { SetValue(FileNameProperty, value); }
	}


	public TimeSpan ReloadDelay
	{
		get { return (TimeSpan) GetValue(ReloadDelayProperty); }
		set { SetValue(ReloadDelayProperty, value); }
	}


	[DefaultValue(BitmapRenderingMode.WhenArranged)]
	public BitmapRenderingMode RenderingMode
	{
		get { return (BitmapRenderingMode) GetValue(RenderingModeProperty); }
		set { SetValue(RenderingModeProperty, value); }
	}


	public Size OutOfTreeSize
	{
		get { return (Size) GetValue(OutOfTreeSizeProperty); }
		set { SetValue(OutOfTreeSizeProperty, value); }
	}


	public Rect Viewbox
	{
		get { return (Rect) GetValue(ViewboxProperty); }
		set { SetValue(ViewboxProperty, value); }
	}


	/// <summary>
	/// Pixel size of the whole file. It is fetched from the pool on first use and cached until
	/// ClearRenderState resets it, and it is default when there is no existing file.
	/// </summary>
	public Size NaturalSize
	{
		get {
			if (!IsFileExists)
				return default(Size);

			if (_naturalSize == default(Size))
				_naturalSize = Pool.GetImageSize(_file.FullName);

			return _naturalSize;
		}
	}

	/// <summary>
	/// When the decoded bitmap is a crop, returns the uncropped bitmap it was cut from.
	/// </summary>
	public BitmapSource CurrentImage => (_targetImage as CroppedBitmap)?.Source ?? _targetImage;

	#endregion

	#region 辅助属性

	private bool IsFileExists => _file?.Exists ?? false;

	private Size ScalingFactor => this.GetScalingRatioToDevice();

	private Size ScaledSize => RenderSize.ToScaledSize(ScalingFactor);

	private Size DesiredImageSize => ScaledSize.ToScaledSize(1 / Viewbox.Width, 1 / Viewbox.Height);

	/// <summary>
	/// True below 90,000 pixels, so 299x300 counts but 300x300 does not. With no file the size is
	/// zero, so this is true.
	/// </summary>
	private bool IsSmallEnoughForNaturalRender => NaturalSize.Width * NaturalSize.Height < 3e2 * 3e2;

	#endregion

	public FlexibleImage()
	{
		Reloading += OnReloading;
		Reloaded += OnReloaded;
		Loaded += OnLoaded;
		Unloaded += OnUnloaded;
		// The timer runs at ContextIdle on this element's dispatcher, so deferred decodes wait
		// behind higher-priority work such as input.
		_timer = new DispatcherTimer(DispatcherPriority.ContextIdle, Dispatcher) {
			Interval = ReloadDelay
		};
		_timer.Tick += OnTick;

		// Hooks Loaded and Unloaded a second time, so every load joins the watch loop and every
		// unload leaves it.
		StartWatchingRenderSize();
	}

	private void StartWatchingRenderSize()
	{
		Loaded += LoadedForWatchRenderSize;
		Unloaded += UnloadedForWatchRenderSize;
	}

	private async void LoadedForWatchRenderSize(object sender, RoutedEventArgs e)
	{
		await WatchRenderSizeAsync(this).ConfigureAwait(false);
	}

	private void UnloadedForWatchRenderSize(object sender, RoutedEventArgs e)
	{
		StopWatchRenderSizeAsync(this);
	}

	#region 事件处理程序

	/// <summary>
	/// Marks a load in progress and forces a redraw, taking a weak snapshot of the current bitmap
	/// first.
	/// </summary>
	private void OnReloading(object sender, RoutedEventArgs e)
	{
		_isLoading = true;
		InvalidateRender(true);
	}

	private void OnReloaded(object sender, RoutedEventArgs e)
	{
		_isLoading = false;

		if (!IsLoaded)
			InvalidateRender(true);
	}

	#endregion

	[SuppressMessage("ReSharper", "InvertIf")]
	private static async Task WatchRenderSizeAsync(FlexibleImage newlyWatchingImage)
	{
		// If a loop already runs on this dispatcher, the image is only added to its set, and the
		// running loop sees it on its next pass.
		if (WatchingImages.TryGetValue(Dispatcher.CurrentDispatcher, out var watchingImages)) {
			watchingImages = watchingImages ?? new HashSet<FlexibleImage>();

			if (!watchingImages.Contains(newlyWatchingImage))
				watchingImages.Add(newlyWatchingImage);

			return;
		}

		// Otherwise this call becomes the loop for the dispatcher and registers its set before the
		// first await.
		watchingImages = new HashSet<FlexibleImage> { newlyWatchingImage };
		WatchingImages[Dispatcher.CurrentDispatcher] = watchingImages;

		try {
			// Runs while any watched image is too big for natural rendering. An empty set ends the
			// loop, since Any is then false.
			while (watchingImages.Any(x => !x.IsSmallEnoughForNaturalRender)) {
				watchingImages.ForEach(x => x._renderingModeDuringLoad = x.RenderingMode);
				// Waits for the shortest ReloadDelay among the watched images between passes.
				await Task.Delay(watchingImages.Min(x => x.ReloadDelay));
				var notLoadedYet = new List<FlexibleImage>();

				foreach (var image in watchingImages) {
					// Unloaded images are collected and removed after the foreach, since removing
					// them while enumerating would break the enumeration.
					if (!image.IsLoaded) {
						notLoadedYet.Add(image);
						continue;
					}

					// ScaledSize 应当在上侧判断之后，因为仅对已加载元素有效
					var scaledSize = image.ScaledSize;

					// Size changes within a 0.5 tolerance are ignored.
					if (Nearly.Equals(image._lastWatchedSize, scaledSize, 0.5)) continue;

					image._lastWatchedSize = scaledSize;
					// Drops any nearest-neighbor scaling set by UpdateInterpolation, so the stale
					// bitmap is drawn with the default mode until a new decode lands.
					image.ClearValue(RenderOptions.BitmapScalingModeProperty);
					image.RequireRender();
				}

				notLoadedYet.ForEach(x => watchingImages.Remove(x));
			}
		}
		finally {
			// Removing the entry on exit, exceptions included, lets the next WatchRenderSizeAsync
			// call start a fresh loop.
			WatchingImages.TryRemove(Dispatcher.CurrentDispatcher, out watchingImages);
		}
	}

	/// <summary>
	/// Only takes the image out of the set; the loop stops on its own once no large image remains.
	/// </summary>
	private static void StopWatchRenderSizeAsync(FlexibleImage stoppingImage)
	{
		if (!WatchingImages.TryGetValue(Dispatcher.CurrentDispatcher, out var watchingImages)) return;
		watchingImages?.Remove(stoppingImage);
	}

	#region DP-Settings

	private bool _isDecodingScaleEnabled = true;
	/// <summary>
	/// Setting this clears the static pool for every FlexibleImage and drops this element's
	/// snapshot, so the next draw decodes anew.
	/// </summary>
	public bool IsDecodingScaleEnabled
	{
		get { return _isDecodingScaleEnabled; }
		set {
			_isDecodingScaleEnabled = value;
			_isRendering = true;
			Pool.Clear();
			_cachedBitmapInfo = default;

			InvalidateRender();
		}
	}

	#endregion

	#region Element-Events

	private void OnLoaded(object sender, RoutedEventArgs e)
	{
		_isLoading = false;
		_renderingModeDuringLoad = RenderingMode;

		// With Never, loading neither flags a render nor asks for one.
		if (RenderingMode != BitmapRenderingMode.Never) {
			_isRendering = true;
			_isDestroying = false;

			// An immediate request decodes at once unless the desired size is within 0.5 of the
			// last one.
			RequireRender(true);
		}
	}

	private void OnUnloaded(object sender, RoutedEventArgs e)
	{
		_isLoading = false;

		// Elements captured as Never keep their decoded state across an unload.
		if (_renderingModeDuringLoad == BitmapRenderingMode.Never)
			return;

		_timer.Stop();

		_isDestroying = true;

		// Cleanup is deferred to Input priority. A load that arrives before then clears
		// _isDestroying, and the decoded image is kept.
		Dispatcher.BeginInvoke(
			new Action(() => {
				if (!_isDestroying)
					return;

				_isDestroying = false;

				// While unloaded, a forced render draws through RenderOpen and may decode again.
				// The following ClearRenderState drops that result, leaving only the weak
				// snapshot.
				InvalidateRender(true);
				ClearRenderState();
			}),
			DispatcherPriority.Input);
	}

	protected override void OnRender(DrawingContext dc)
	{
		if (!IsFileExists)
			return;

		if (RenderSize.Width <= 0 || RenderSize.Height <= 0)
			return;

		var currentImage = _targetImage;

		// With no current bitmap, a still-alive snapshot is reused only when the element is
		// loaded; UpdateCore then decodes synchronously at the scaled size.
		if (currentImage == null) {
			var (imageRef, naturalSize, actualSize) = _cachedBitmapInfo;
			if (imageRef?.TryGetTarget(out var image) == true && IsLoaded) {
				currentImage = image;
				UpdateCore(ScaledSize);
			}
		}

		// Taken when a render was flagged or nothing is available to draw; otherwise the existing
		// bitmap is drawn and a resize check follows.
		if (_isRendering || currentImage == null) {
			_isRendering = false;

			// Loaded elements, and elements captured as Never, decode synchronously if needed and
			// draw at once.
			if (IsLoaded || _renderingModeDuringLoad == BitmapRenderingMode.Never) {
				if (_targetImage == null) UpdateCore();

				dc.DrawImage(_targetImage, new Rect(RenderSize));

				return;
			}

			// Unloaded with a reload in progress: one synchronous decode and draw, which consumes
			// the flag.
			if (_isLoading) {
				_isLoading = false;
				if (_targetImage == null) UpdateCore();

				dc.DrawImage(_targetImage, new Rect(RenderSize));

				return;
			}

			// Unloaded LoadForClearer elements decode at OutOfTreeSize. Any other unloaded case
			// draws nothing in this pass.
			if (_renderingModeDuringLoad == BitmapRenderingMode.LoadForClearer && OutOfTreeSize != Size.Empty) {
				UpdateCore(OutOfTreeSize);

				dc.DrawImage(_targetImage, new Rect(RenderSize));

				return;
			}
		}
		else {
			// Draws what is available, then lets RequireRender decide whether a new decode is
			// needed.
			dc.DrawImage(currentImage, new Rect(RenderSize));
			RequireRender();
		}
	}

	#endregion

	private void RequireRender(bool immediately = false)
	{
		var lastSize = _lastDesiredImageSize;
		var desiredSize = DesiredImageSize;
		// Nothing happens when the desired size is within 0.5 of the size at the last decode.
		if (Nearly.Equals(desiredSize, lastSize, 0.5)) return;

		// An immediate request, or growth past double in either dimension, decodes now. With a
		// last width of 300, a desired 700 decodes at once, while 500 waits for the timer. After
		// ClearRenderState the last size is 0, so any positive size counts as growth.
		if (immediately || desiredSize.Width > lastSize.Width * 2
						|| desiredSize.Height > lastSize.Height * 2) {
			// Skipped while a decode is already running.
			if (!_isUpdating)
				UpdateAsync().ConfigureAwait(false);
		}
		else {
			// Restarting the timer debounces, so only the last of several small changes within the
			// interval triggers a decode.
			_timer.Stop();
			_timer.Start();
		}
	}

	private void InvalidateRender(bool force = false)
	{
		// Keeps a weak reference to the current bitmap before clearing, so OnRender can reuse it
		// if it has not been collected.
		_cachedBitmapInfo.Image = new WeakReference<BitmapSource>(_targetImage);
		_cachedBitmapInfo.NaturalSize = _lastImageSize;
		_cachedBitmapInfo.ActualSize = _naturalSize;

		ClearRenderState();

		// A forced render draws directly when the element is unloaded; otherwise the visual is
		// only invalidated.
		if (force) ForceRender();
		else InvalidateVisual();
	}

	private async void OnTick(object sender, EventArgs e)
	{
		// Stopped on each tick and restarted only by RequireRender, so each restart gives at most
		// one tick.
		_timer.Stop();
		// ReSharper disable once ConvertIfStatementToReturnStatement
		if (!IsLoaded) return;

		await UpdateAsync().ConfigureAwait(false);
	}

	private async Task UpdateAsync()
	{
		// While a decode runs, the request is routed back to RequireRender, which can then only
		// restart the timer because _isUpdating blocks its immediate path.
		if (_isUpdating) {
			RequireRender();
			return;
		}

		_isUpdating = true;

		try {
			await UpdateCoreAsync();
		}
		finally {
			_isUpdating = false;
		}
	}

	private async Task UpdateCoreAsync()
	{
		// Inputs are captured before the decode, so the worker thread does not touch dependency
		// properties.
		var file = _file;
		var size = ScaledSize;
		var viewbox = Viewbox;
		var desiredSize = IsLoaded ? DesiredImageSize : default;

		var (image, naturalSize, actualSize) = await Task.Run(() => GenerateImage(file, size, viewbox));

		// A result for a file or viewbox that changed during decoding is discarded.
		if (file != _file || viewbox != Viewbox) return;

		_targetImage = image;
		_naturalSize = naturalSize;
		_lastImageSize = actualSize;
		// desiredSize was taken before decoding, so a resize during the decode still differs from
		// it and triggers another decode later.
		_lastDesiredImageSize = desiredSize;

		UpdateInterpolation(_naturalSize, _lastImageSize);

		InvalidateVisual();
	}

	private void UpdateCore() => UpdateCore(ScaledSize);

	/// <summary>
	/// Decodes synchronously at the given size and stores the result directly; OnRender uses this
	/// path.
	/// </summary>
	private void UpdateCore(Size limitedSize)
	{
		var (image, naturalSize, actualSize) = GenerateImage(_file, limitedSize, Viewbox);

		_targetImage = image;
		_naturalSize = naturalSize;
		_lastImageSize = actualSize;
		_lastDesiredImageSize = IsLoaded ? DesiredImageSize : default;

		UpdateInterpolation(_naturalSize, _lastImageSize);
	}

	/// <summary>
	/// Resets the bitmap and sizes. A default _lastDesiredImageSize makes the next RequireRender
	/// decode at once.
	/// </summary>
	private void ClearRenderState()
	{
		_targetImage = null;
		_lastImageSize = default;
		_lastDesiredImageSize = default;
		_naturalSize = default;
	}

	/// <summary>
	/// Unloaded elements are drawn directly. OnRender runs on a context from UIElement's non-public
	/// RenderOpen, and disposing that context ends the drawing.
	/// </summary>
	private void ForceRender()
	{
		if (IsLoaded)
			InvalidateVisual();
		else using (var dc = RenderOpen()) OnRender(dc);
	}

	#region 辅助方法

	/// <summary>
	/// 根据渲染尺寸和裁切尺寸获取图像.
	/// 若未启用缩放缓冲或判断不应进行缩放, 则仅进行自然尺寸的解码.
	/// 否则, 尝试解码至最小的装得下所请求的裁切尺寸的自然比较尺寸后, 按比较尺寸的裁切量裁切, 获取对应尺寸图像.
	/// </summary>
	internal (BitmapSource Image, Size NaturalSize, Size ActualSize) GenerateImage(FileSystemInfo file, Size limitedSize, Rect viewbox)
		=> Pool.GetImage(file, limitedSize, viewbox, WhenForceNatural);

	/// <summary>
	/// 判断当解码请求的最小尺寸小于自然尺寸一半 且 未设置为强制自然解码尺寸
	///      或当要渲染的缩放后尺寸小于自然尺寸一半时进行缩放.
	/// </summary>
	private bool WhenForceNatural(Size naturalSize, Size actualSize)
	{
		// True asks for natural-size decoding: when scaling is disabled, when either requested
		// dimension exceeds half the natural one, or when the image is small. For a 4000x3000
		// image, a 1500x1000 request scales, while 2500x1000 stays natural.
		if (!IsDecodingScaleEnabled
			|| actualSize.Width > naturalSize.Width / 2
			|| actualSize.Height > naturalSize.Height / 2
			|| IsSmallEnoughForNaturalRender)
			return true;
		return false;
	}

	/// <summary>
	/// Sets nearest-neighbor only when the decode is smaller than the natural size in some
	/// dimension; full-size decodes or missing sizes restore the default.
	/// </summary>
	private void UpdateInterpolation(Size naturalSize, Size actualSize)
	{
		if (naturalSize != default && actualSize != default) {
			if (actualSize.Width < naturalSize.Width || actualSize.Height < naturalSize.Height)
				// ReSharper disable once ArrangeStaticMemberQualifier
				SetValue(
					RenderOptions.BitmapScalingModeProperty,
					BitmapScalingMode.NearestNeighbor);
			else ClearValue(RenderOptions.BitmapScalingModeProperty);
		}
		else ClearValue(RenderOptions.BitmapScalingModeProperty);
	}

	/// <summary>
	/// UIElement's non-public RenderOpen is found by reflection once per instance, through a Lazy
	/// that is not thread-safe.
	/// </summary>
	private readonly Lazy<System.Reflection.MethodInfo> _renderOpenLazy = new Lazy<System.Reflection.MethodInfo>(
		() => typeof (UIElement).GetMethod("RenderOpen", System.Reflection.BindingFlags.Instance |
														System.Reflection.BindingFlags.NonPublic |
														System.Reflection.BindingFlags.InvokeMethod), false);

	private DrawingContext RenderOpen() => (DrawingContext) _renderOpenLazy.Value.Invoke(this, null);

	#endregion

	#region 布局

	protected override Size MeasureOverride(Size availableSize) => MeasureArrangeHelper(availableSize);

	/// <summary>
	/// Accepts any final size, and OnRender stretches the bitmap to fill it.
	/// </summary>
	protected override Size ArrangeOverride(Size finalSize) => finalSize;

	private Size MeasureArrangeHelper(Size inputSize)
	{
		if (!IsFileExists) {
			// Without a file, an unbounded axis yields a 30x30 placeholder; otherwise all the
			// available space is taken.
			if (double.IsInfinity(inputSize.Width) || double.IsInfinity(inputSize.Height))
				return new Size(30, 30);

			return inputSize;
		}

		var naturalSize = _naturalSize;

		if (naturalSize == default) {
			naturalSize = Pool.GetImageSize(_file.FullName);
			_naturalSize = naturalSize;
		}

		// Capped at the natural size, so an 800x600 image offered 500 by infinity measures
		// 500x600.
		return new Size(Math.Min(naturalSize.Width, inputSize.Width), Math.Min(naturalSize.Height, inputSize.Height));
	}

	#endregion
}
}
