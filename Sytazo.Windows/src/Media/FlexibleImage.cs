/*
 * A WPF element that draws a bitmap file, decoded through a shared BitmapCachePool at a size tied
 * to its on-screen device-pixel size and a relative Viewbox crop. Setting FileName validates the
 * file and clears render state; OnRender, Update and UpdateCore then generate the bitmap and
 * record its natural, generated and desired sizes. Size changes reach regeneration two ways:
 * RequireRender updates at once when asked or when the desired size more than doubles, else
 * restarts a per-instance debounce timer. A static per-dispatcher watch set polls the scaled size
 * of large images. Reloading and Reloaded routed events force immediate rendering, possibly at a
 * given scale, and then restore normal rendering.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using Sytazo.Linq;
using Sytazo.Windows.Mathematics;

namespace Sytazo.Windows.Media {
	/// <summary>
	/// 灵活的图片元素，支持居中布局与伸缩比例。
	/// </summary>
	public class FlexibleImage : FrameworkElement {
		#region Fields

		/// <summary>
		/// 定时监视渲染尺寸变化的计时器。
		/// </summary>
		private static DispatcherTimer _dTimer;

		/// <summary>
		/// 图像监视器集合，按 UI 线程的调度器分组。
		/// </summary>
		private static readonly ConcurrentDictionary<Dispatcher, HashSet<FlexibleImage>> WatchingImages = new ConcurrentDictionary<Dispatcher, HashSet<FlexibleImage>>();

		/// <summary>
		/// 共享的位图池，涵盖此元素类型所有实例。
		/// </summary>
		private static readonly BitmapCachePool Pool = new BitmapCachePool();

		/// <summary>
		/// 设置新图像后，延迟一段时间后再次加载图像。
		/// <para>如离开此元件，则停止计时器。</para>
		/// </summary>
		private readonly DispatcherTimer _timer;

		/// <summary>
		/// Most members return early through IsFileExists when this is null or names a file that
		/// does not exist.
		/// </summary>
		private FileInfo _file;

		/// <summary>
		/// 上次计算的缓存：目标图像的弱引用、图像尺寸、原始尺寸。
		/// </summary>
		private Tuple<WeakReference, Size, Size> _cachedBitmapInfo;

		/// <summary>
		/// 当前元素包含的目标图像。
		/// </summary>
		private BitmapSource _targetImage;

		/// <summary>
		/// Pixel size of the whole source, filled lazily from the pool and overwritten by each
		/// generated result; default(Size) means not yet known.
		/// </summary>
		private Size _naturalSize;

		/// <summary>
		/// 布局系统请求的大小与容器要求的资源大小（考虑缩放词后）接近的大小。此值小于等于 <see cref="_naturalSize"/>，是增进渲染性能的实际大小（考虑缩放词后）。
		/// </summary>
		private Size _lastImageSize;

		/// <summary>
		/// 上次更新图像时要求的大小。
		/// </summary>
		private Size _lastDesiredImageSize;

		/// <summary>
		/// 上次监视时记录的缩放后尺寸。
		/// </summary>
		private Size _lastWatchedSize;

		/// <summary>
		/// Set while UpdateCoreSync runs, so a re-entrant Update falls back to RequireRender
		/// instead of regenerating again.
		/// </summary>
		private bool _isUpdating;

		/// <summary>
		/// Copy of RenderingMode taken on property change, at load and at each watch tick;
		/// OnUnloaded and OnRender read this copy instead of the live inherited value.
		/// </summary>
		private BitmapRenderingMode _renderingModeDuringLoad;

		/// <summary>
		/// 指示是否已请求渲染。
		/// </summary>
		private bool _isRendering;

		/// <summary>
		/// 指示当前元素是否处于准备销毁的状态。
		/// </summary>
		private bool _isDestroying;

		/// <summary>
		/// Looks up UIElement's non-public RenderOpen once per instance, on first use, so
		/// ForceRender can write the element's render content directly outside the normal render
		/// pass.
		/// </summary>
		private readonly Lazy<MethodInfo> _renderOpenLazy = new Lazy<MethodInfo>(() => typeof (UIElement).GetMethod("RenderOpen", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod), false);

		#region Callbacks

		/// <summary>
		/// 图像引用是依赖属性。
		/// </summary>
		public static readonly DependencyProperty FileNameProperty = DependencyProperty.Register
		("FileName"
		 , typeof (string)
		 , typeof (FlexibleImage)
		 , new FrameworkPropertyMetadata(string.Empty
		                               , FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender
		                               , (d, e) => {
			                                 // The AffectsMeasure and AffectsRender flags already
			                                 // schedule measure and render; this callback only
			                                 // resets the file and cached bitmap state.
			                                 var i = (FlexibleImage)d;
			                                 var n = (string)e.NewValue;

			                                 if (string.IsNullOrEmpty(n)) {
				                                 i._file = null;
				                                 i.ClearRenderState();
				                                 return;
			                                 }

			                                 // A missing file, or any exception from the pool's
			                                 // size read, resets FileName and rethrows. ClearValue
			                                 // re-enters this callback with the empty default,
			                                 // which nulls _file. The finally clears render state
			                                 // on both paths.
			                                 i._file = new FileInfo(n);
			                                 try {
				                                 if (!i._file.Exists) {
					                                 throw new FileNotFoundException("Specified file not found for FlexibleImage.", i._file.FullName);
				                                 }

				                                 // The returned size is discarded here; the call
				                                 // exists so that a size-read failure surfaces now,
				                                 // inside the try.
				                                 Pool.GetImageSize(i._file.FullName);
			                                 } catch {
				                                 i.ClearValue(FileNameProperty);
				                                 throw;
			                                 } finally {
				                                 i.ClearRenderState();
			                                 }


			                                 // Only a loaded element is flagged and entered in the
			                                 // watch set here; an unloaded one gets both through
			                                 // its Loaded handlers.
			                                 if (i.IsLoaded) {
				                                 i._isRendering = true;
				                                 WatchRenderSizeSync(i);
			                                 }
		                                 }));


		/// <summary>
		/// 确定更改图像后，延迟多久再执行加载。
		/// </summary>
		public static readonly DependencyProperty ReloadDelayProperty = DependencyProperty.Register
		(nameof(ReloadDelay)
		 , typeof (TimeSpan)
		 , typeof (FlexibleImage)
		 , new PropertyMetadata(TimeSpan.FromSeconds(0.25d)
		                      , (d, e) => ((FlexibleImage)d)._timer.Interval = (TimeSpan)e.NewValue));

		/// <summary>
		/// 渲染模式。
		/// </summary>
		public static readonly DependencyProperty RenderingModeProperty = DependencyProperty.RegisterAttached
		(nameof(RenderingMode)
		 , typeof (BitmapRenderingMode)
		 , typeof (FlexibleImage)
		 , new FrameworkPropertyMetadata(BitmapRenderingMode.WhenArranged
		                               , FrameworkPropertyMetadataOptions.Inherits
		                               , (o, args) => {
			                                 // The property is attached and inherited, so other
			                                 // element types only pass the value down; only
			                                 // FlexibleImage keeps a copy.
			                                 if (o is FlexibleImage d) {
				                                 d._renderingModeDuringLoad = (BitmapRenderingMode)args.NewValue;
			                                 }
		                                 }));

		/// <summary>
		/// 不在树中的图像尺寸。该属性用于初始化此图像控件尚未嵌入容器导致无法得知布局尺寸时，为了允许应用人员提供一种保证提供图像质量的可能，引入此属性。
		/// </summary>
		public static readonly DependencyProperty OutOfTreeSizeProperty = DependencyProperty.RegisterAttached
		(nameof(OutOfTreeSize)
		 , typeof (Size)
		 , typeof (FlexibleImage)
		 , new FrameworkPropertyMetadata(Size.Empty, FrameworkPropertyMetadataOptions.Inherits));


		/// <summary>
		/// 获取或设置图像的边界矩形。坐标为相对值（0 至 1）。
		/// <para>本属性用于控制切片。</para>
		/// <para>比如，希望将图片分多个部分显示到不同的区域中，可采用此属性+多元素的方案。</para>
		/// </summary>
		public static readonly DependencyProperty ViewboxProperty = TileBrush.ViewboxProperty.AddOwner(typeof (FlexibleImage)
		                                                                                             , new FrameworkPropertyMetadata(new Rect(0d, 0d, 1d, 1d)
		                                                                                                                           , FrameworkPropertyMetadataOptions.AffectsRender
		                                                                                                                           , (o, args) => {
			                                                                                                                             var d = (FlexibleImage)o;
			                                                                                                                             d.ClearRenderState();
			                                                                                                                             var n = (Rect)args.NewValue;

			                                                                                                                             // 矫正 viewbox 属性关于坐标溢出的问题。
			                                                                                                                             var x = Math.Max(n.X, 0.0);
			                                                                                                                             // Origins are clamped to 0..1, then width and height
			                                                                                                                             // are cut so the rect ends at or before 1. For
			                                                                                                                             // example, X 0.8 with Width 0.5 becomes Width 0.2.
			                                                                                                                             var y = Math.Max(n.Y, 0.0);
			                                                                                                                             x = Math.Min(x, 1.0);
			                                                                                                                             y = Math.Min(y, 1.0);
			                                                                                                                             var w = Math.Min(n.Width, 1 - x);
			                                                                                                                             var h = Math.Min(n.Height, 1 - y);

			                                                                                                                             // Setting the corrected rect re-enters this
			                                                                                                                             // callback. The second pass yields the same rect, so
			                                                                                                                             // no further change is raised and the recursion ends
			                                                                                                                             // after one step.
			                                                                                                                             d.Viewbox = new Rect(x, y, w, h);
			                                                                                                                             if (d.IsLoaded) {
				                                                                                                                             d._isRendering = true;
			                                                                                                                             }
		                                                                                                                           }));

		/// <summary>
		/// 路由事件，重加载所有依赖渲染模式的元素。
		/// </summary>
		public static readonly RoutedEvent ReloadingEvent = EventManager.RegisterRoutedEvent(nameof(Reloading), RoutingStrategy.Direct, typeof (RoutedEventHandler), typeof (FlexibleImage));

		/// <summary>
		/// 路由事件，完成重加载所有依赖渲染模式的元素。
		/// </summary>
		public static readonly RoutedEvent ReloadedEvent = EventManager.RegisterRoutedEvent(nameof(Reloaded), RoutingStrategy.Direct, typeof (RoutedEventHandler), typeof (FlexibleImage));

		#endregion

		#endregion

		/// <summary>
		/// These overrides apply to this type only, so other elements keep WhenArranged as their
		/// RenderingMode default.
		/// </summary>
		static FlexibleImage() {
			// 默认对齐设备像素。
			SnapsToDevicePixelsProperty.OverrideMetadata(typeof (FlexibleImage), new FrameworkPropertyMetadata(true));
			// The instance default yields to a value inherited from an ancestor.
			RenderingModeProperty.OverrideMetadata(typeof (FlexibleImage), new FrameworkPropertyMetadata(BitmapRenderingMode.LoadForClearer));
		}

		#region Initialization

		public FlexibleImage() {
			// The type default is LoadForClearer (see the static constructor); no callback runs for
			// it, so the mode used before load is taken here.
			_renderingModeDuringLoad = RenderingMode;
			// Reloading and Reloaded use direct routing, so these handlers run only when the event
			// is raised on this very instance.
			Reloading += OnReloading;
			Reloaded += OnReloaded;
			// Handlers run in subscription order, so OnLoaded renders before
			// LoadedForWatchRenderSize adds the element to the watch set.
			Loaded += OnLoaded;
			Unloaded += OnUnloaded;
			// The debounce timer is bound to this element's dispatcher and ticks at ContextIdle
			// priority; the ReloadDelay callback keeps its Interval in step.
			_timer = new DispatcherTimer(DispatcherPriority.ContextIdle, Dispatcher) {Interval = ReloadDelay};
			_timer.Tick += OnTick;


			// 转而定时监视视图缩放。
			StartWatchingRenderSize();
		}

		#endregion

		#region Watching Render Size

		/// <summary>
		/// 开始执行对视图缩放的监视，并在加载和卸载时注册注销当前实例。
		/// </summary>
		private void StartWatchingRenderSize() {
			// Loaded registers the element in its dispatcher's watch set, and Unloaded removes it.
			Loaded += LoadedForWatchRenderSize;
			Unloaded += UnloadedForWatchRenderSize;
		}

		private void LoadedForWatchRenderSize(object sender, RoutedEventArgs e) {
			WatchRenderSizeSync(this);
		}

		private void UnloadedForWatchRenderSize(object sender, RoutedEventArgs e) {
			StopWatchRenderSizeSync(this);
		}

		#endregion

		#region Reloading & Reloaded Events

		/// <summary>
		/// _isLoading lets OnRender draw even while unloaded. Plain RoutedEventArgs fall back to
		/// Display mode and scale 1, so every call here passes a positive scale and ForceRender
		/// regenerates at RenderSize times that scale.
		/// </summary>
		private void OnReloading(object sender, RoutedEventArgs e) {
			_isLoading = true;
			var mode = (e as ImageReloadingEventArgs)?.ReloadMode ?? ReloadMode.Display;
			InvalidateRender(true, mode, (e as ImageReloadingEventArgs)?.Scale ?? 1);
		}

		/// <summary>
		/// When loaded, the bitmap is parked in the weak cache and an ordinary redraw lets OnRender
		/// reuse it. When unloaded, the forced render only draws something in LoadForClearer mode
		/// with an OutOfTreeSize; otherwise the opened content stays empty.
		/// </summary>
		private void OnReloaded(object sender, RoutedEventArgs e) {
			_isLoading = false;
			if (IsLoaded) {
				InvalidateRender(false);
				ClearRenderState();
			} else {
				InvalidateRender(true);
			}
		}

		#endregion

		#region Watching Render Size Core

		/// <summary>
		/// 将新图像元素计入监视表中。
		/// </summary>
		private static void WatchRenderSizeSync(FlexibleImage newlyWatchingImage) {
			// Sets are keyed by the calling thread's dispatcher, so each UI thread tracks its own
			// images.
			if (WatchingImages.TryGetValue(Dispatcher.CurrentDispatcher, out var c)) {
				c = c ?? new HashSet<FlexibleImage>();
				if (!c.Contains(newlyWatchingImage)) {
					c.Add(newlyWatchingImage);
				}
			} else {
				c = new HashSet<FlexibleImage> {newlyWatchingImage};
				WatchingImages[Dispatcher.CurrentDispatcher] = c;
			}

			// 仅当有尺寸大于参考值的图像，才需要主动监视视图的变化（为性能考虑）。
			if (c.All(x => x.IsSmallEnoughForNaturalRender)) {
				return;
			}

			// The shared timer ticks at the shortest ReloadDelay among watched images, and the
			// stop/start restarts a full interval from now.
			var timer = GetDispatcherTimer();
			timer.Interval = c.Min(x => x.ReloadDelay);

			// 总是重置刻度，避免连续监视。
			timer.Stop();
			timer.Start();
		}

		/// <summary>
		/// 创建定时监视渲染上下文变化的调度器。
		/// </summary>
		private static DispatcherTimer GetDispatcherTimer() {
			// Created once, on whichever dispatcher first asks, and shared by every instance
			// afterwards; its 1h1m1s construction interval is always replaced by the caller before
			// the timer runs.
			return _dTimer ?? (_dTimer = new DispatcherTimer(new TimeSpan(1, 1, 1), DispatcherPriority.Background, WatchRenderSize, Dispatcher.CurrentDispatcher));
		}

		/// <summary>
		/// 调度器执行函数。监视当前线程上的图像元素的渲染尺寸。
		/// </summary>
		private static void WatchRenderSize(object sender, EventArgs e) {
			// The tick runs on the timer's own dispatcher, so only images registered from that
			// thread are polled.
			WatchingImages.TryGetValue(Dispatcher.CurrentDispatcher, out var watchingImages);

			// A missing set is treated as empty, so the finally block stops the timer and drops
			// the entry.
			watchingImages = watchingImages ?? new HashSet<FlexibleImage>();

			try {
				// The mode is snapshotted for every image in the set, loaded or not, before any of
				// them is checked.
				watchingImages.ForEach(x => {
					// 预先记录渲染模式。
					x._renderingModeDuringLoad = x.RenderingMode;
				});


				var killed = new List<FlexibleImage>();
				foreach (var img in watchingImages) {
					// Unloaded images are skipped in this pass. They are removed after the loop
					// because the set cannot change while it is being enumerated.
					if (!img.IsLoaded) {
						killed.Add(img);
						continue;
					}

					// Sizes within the 0.5 tolerance of Nearly.Equals count as unchanged, which
					// filters sub-pixel jitter.
					var @new = img.ScaledSize;
					if (Nearly.Equals(img._lastWatchedSize, @new, 0.5)) {
						continue;
					}

					img._lastWatchedSize = @new;

					// 移除缩放模式。
					img.ClearValue(RenderOptions.BitmapScalingModeProperty);
					img.RequireRender();
				}

				// 移除无效成员。
				killed.ForEach(x => watchingImages.Remove(x));
			} finally {
				var dt = GetDispatcherTimer();
				// Polling continues while any watched image is large. Once all are small, the
				// timer stops and the set is removed, so the next WatchRenderSizeSync call starts
				// a fresh set.
				if (watchingImages.Any(x => !x.IsSmallEnoughForNaturalRender)) {
					dt.Interval = watchingImages.Min(x => x.ReloadDelay);
				} else {
					// 无需监视渲染，此时再将监视器从字典中删除，等待启动重新监视。
					dt?.Stop();
					WatchingImages.TryRemove(Dispatcher.CurrentDispatcher, out watchingImages);
				}
			}
		}

		/// <summary>
		/// 移除本次中指定的图像元素。
		/// </summary>
		private static void StopWatchRenderSizeSync(FlexibleImage stoppingImage) {
			// Only the set shrinks here; the shared timer keeps running until a tick finds no
			// large image left.
			if (!WatchingImages.TryGetValue(Dispatcher.CurrentDispatcher, out var c)) {
				return;
			}

			// 从集合中移除指定成员。
			c?.Remove(stoppingImage);
		}

		#endregion

		#region Properties, Dependency

		#region FileName

		/// <summary>
		/// 获取或设置图像的资源名。
		/// </summary>
		public string FileName {
			get => (string)GetValue(FileNameProperty);
			set => SetValue(FileNameProperty, value);
		}

		#endregion

		#region ReloadDelay

		/// <summary>
		/// 用来阻止视图布局属性发生高频变化导致的不必要的刷新。
		/// </summary>
		public TimeSpan ReloadDelay {
			get => (TimeSpan)GetValue(ReloadDelayProperty);
			set => SetValue(ReloadDelayProperty, value);
		}

		#endregion

		#region RenderingMode

		/// <summary>
		/// 获取或设置渲染模式。
		/// </summary>
		[DefaultValue(BitmapRenderingMode.WhenArranged)]
		public BitmapRenderingMode RenderingMode {
			get => (BitmapRenderingMode)GetValue(RenderingModeProperty);
			set => SetValue(RenderingModeProperty, value);
		}

		public static void SetRenderingMode(DependencyObject element, BitmapRenderingMode value) {
			element.SetValue(RenderingModeProperty, value);
		}

		public static BitmapRenderingMode GetRenderingMode(DependencyObject element) {
			return (BitmapRenderingMode)element.GetValue(RenderingModeProperty);
		}

		#endregion

		#region OutOfTreeSize

		/// <summary>
		/// 获取或设置不在树中的图像的渲染尺寸。
		/// </summary>
		public Size OutOfTreeSize {
			get => (Size)GetValue(OutOfTreeSizeProperty);
			set => SetValue(OutOfTreeSizeProperty, value);
		}

		/// <summary>
		/// 设置不在树中的图像的渲染尺寸。
		/// </summary>
		public static void SetOutOfTreeSize(DependencyObject element, Size value) {
			element.SetValue(OutOfTreeSizeProperty, value);
		}

		/// <summary>
		/// 获取不在树中的图像的渲染尺寸。
		/// </summary>
		public static Size GetOutOfTreeSize(DependencyObject element) {
			return (Size)element.GetValue(OutOfTreeSizeProperty);
		}

		#endregion

		#region Viewbox

		public Rect Viewbox {
			get => (Rect)GetValue(ViewboxProperty);
			set => SetValue(ViewboxProperty, value);
		}

		#endregion

		/// <summary>
		/// The getter stores the pool's answer while the cache is default(Size), so later reads
		/// skip the pool until ClearRenderState resets it.
		/// </summary>
		public Size NaturalSize => IsFileExists
			                           ? _naturalSize == default(Size)
				                             ? _naturalSize = Pool.GetImageSize(_file.FullName)
				                             : _naturalSize
			                           : default(Size);

		/// <summary>
		/// For a CroppedBitmap this returns its uncropped source; otherwise it returns the
		/// generated bitmap itself, or null.
		/// </summary>
		public BitmapSource CurrentImage => (_targetImage as CroppedBitmap)?.Source ?? _targetImage;

		private bool IsFileExists => _file?.Exists ?? false;

		private Size ScalingFactor => this.GetScalingRatioToDevice();

		/// <summary>
		/// RenderSize converted by the device scaling ratio; this is what the watch timer compares
		/// between ticks.
		/// </summary>
		private Size ScaledSize => RenderSize.ToScaledSize(ScalingFactor);

		/// <summary>
		/// Scales ScaledSize by the reciprocals of the Viewbox width and height, giving the
		/// full-source size needed for the cropped part to fill the element.
		/// </summary>
		private Size DesiredImageSize => ScaledSize.ToScaledSize(1.0 / Viewbox.Width, 1.0 / Viewbox.Height);

		/// <summary>
		/// 是否图像小到不需要同步部分渲染尺寸到真实渲染尺寸。
		/// </summary>
		private bool IsSmallEnoughForNaturalRender => NaturalSize.Width * NaturalSize.Height < 90000;

		#endregion

		#region Events

		/// <summary>
		/// Immediately mode skips the load-time request. Otherwise a pending deferred clear from a
		/// quick unload is cancelled, and RequireRender(true) regenerates synchronously if the
		/// desired size moved.
		/// </summary>
		private void OnLoaded(object sender, RoutedEventArgs e) {
			_isLoading = false;
			_renderingModeDuringLoad = RenderingMode;
			if (RenderingMode == BitmapRenderingMode.Immediately) {
				return;
			}

			_isRendering = true;

			// 当前模式为惰性渲染时，要求加载时，调度加载操作。
			_isDestroying = false;
			RequireRender(true);
		}

		/// <summary>
		/// The mode copy captured at load is used, not the live inherited value.
		/// </summary>
		private void OnUnloaded(object sender, RoutedEventArgs e) {
			_isLoading = false;
			if (_renderingModeDuringLoad == BitmapRenderingMode.Immediately) {
				return;
			}

			_timer.Stop();
			_isDestroying = true;

			// 稍后检查，如果本元素确实要执行清除操作，便清除。
			Dispatcher.BeginInvoke(new Action(() => {
				if (_isDestroying) {
					_isDestroying = false;
					InvalidateRender(true, ReloadMode.Display);
					ClearRenderState();
				}
			}), DispatcherPriority.Input);
		}

		/// <summary>
		/// 在实际渲染呢之前，更新 <see cref="FlexibleImage._lastImageSize"/>。
		/// </summary>
		protected override void OnRender(DrawingContext dc) {
			// Without a file or with a zero-size area nothing is drawn, and _isRendering stays set
			// for a later pass.
			if (!IsFileExists) {
				return;
			}

			if (this.RenderSize.Width <= 0 || this.RenderSize.Height <= 0) {
				return;
			}

			var img = _targetImage;
			var p = _cachedBitmapInfo?.Item1?.Target;
			// After InvalidateRender, a weakly cached bitmap that is still alive is drawn this
			// frame, while UpdateCore builds a fresh _targetImage for the current scaled size.
			if (img == null && p is BitmapSource cached && IsLoaded) {
				img = cached;

				// 触发一次计算。
				UpdateCore(ScaledSize);
			}

			// _isRendering is a one-shot request consumed here. A null img also forces the full
			// path.
			var render = _isRendering || img == null;
			_isRendering = false;
			if (render) {
				// Loaded elements and Immediately mode always draw _targetImage, generating it at
				// ScaledSize when it is null.
				if (IsLoaded || _renderingModeDuringLoad == BitmapRenderingMode.Immediately) {
					// 立即计算完整图像。
					if (_targetImage == null) {
						UpdateCore(); // 当上次渲染的图片从工作集被消除时会发生这种情况。
					}

					dc.DrawImage(_targetImage, new Rect(this.RenderSize));
				} else if (_isLoading) {
					_isLoading = false;
					if (_targetImage == null) {
						UpdateCore();
					}

					dc.DrawImage(_targetImage, new Rect(this.RenderSize));
				} else if (_renderingModeDuringLoad == BitmapRenderingMode.LoadForClearer && OutOfTreeSize != Size.Empty) {
					// 渲染模式为加载时清晰且指定了树外尺寸时，按该尺寸生成图像。
					UpdateCore(OutOfTreeSize);
					dc.DrawImage(_targetImage, new Rect(this.RenderSize));
				}
			} else {
				// An existing bitmap is drawn at once; then, if loaded, RequireRender checks
				// whether the size moved enough to regenerate.
				dc.DrawImage(img, new Rect(this.RenderSize));
				if (IsLoaded) {
					RequireRender();
				}
			}
		}

		private void OnTick(object sender, EventArgs e) {
			// Stopping first makes each restart in RequireRender yield at most one Update.
			_timer.Stop();
			if (!IsFileExists) {
				return;
			}

			// Ticks for an unloaded or zero-size element do nothing; the next size change restarts
			// the timer.
			if (!IsLoaded || Nearly.Equals(RenderSize, default(Size), 1e-05)) {
				return;
			}

			Update();
		}

		#endregion

		#region Layout

		protected override Size MeasureOverride(Size availableSize) {
			return MeasureArrangeHelper(availableSize);
		}

		/// <summary>
		/// Arrange takes the whole slot, so the bitmap is stretched to whatever size the parent
		/// grants.
		/// </summary>
		protected override Size ArrangeOverride(Size finalSize) {
			return finalSize;
		}

		/// <summary>
		/// 按图像原始尺寸与给定尺寸中较小者计算所需尺寸；无图像时，无限尺寸按 30×30 处理。
		/// </summary>
		private Size MeasureArrangeHelper(Size inputSize) {
			if (!IsFileExists) {
				if (double.IsInfinity(inputSize.Width) || double.IsInfinity(inputSize.Height)) {
					return new Size(30d, 30d);
				}

				return inputSize;
			}

			var natural = _naturalSize;
			if (natural == default(Size)) {
				natural = Pool.GetImageSize(_file.FullName);
				_naturalSize = natural;
			}

			// Each axis is capped at the natural size. For example, natural 800×600 with available
			// 500×∞ gives 500×600.
			return new Size(Math.Min(natural.Width, inputSize.Width), Math.Min(natural.Height, inputSize.Height));
		}

		#endregion

		#region Core

		/// <summary>
		/// 该方法在以下 2 个语境中执行：
		/// 1. 每次延迟重设图像后，若控件已加载，执行渲染。
		/// 2. 在每次渲染后，项视图缩放变化大于 0.5 时重设渲染。
		/// </summary>
		private void Update() {
			if (!IsFileExists) {
				return;
			}

			if (_isUpdating) {
				// 防止有些情况下，会在布局引擎运行过程中锁定布局元素，进而导致死锁。
				RequireRender();
				return;
			}

			// The flag is cleared in finally, so a failed generation does not leave later updates
			// blocked.
			_isUpdating = true;
			try {
				UpdateCoreSync();
			} finally {
				_isUpdating = false;
			}
		}

		private void UpdateCoreSync() {
			if (!IsFileExists) {
				return;
			}

			var file = _file;
			var ds = ScaledSize;
			// When unloaded, the desired size is recorded as default, so the next RequireRender
			// after loading sees a change.
			var limited = IsLoaded ? DesiredImageSize : default(Size);
			var viewbox = Viewbox;
			var result = GenerateImage(file, ds, viewbox);
			_targetImage = result.Item1;
			_naturalSize = result.Item2;
			_lastImageSize = result.Item3;
			_lastDesiredImageSize = limited;
			UpdateInterpolation(_naturalSize, _lastImageSize);
			// Unlike UpdateCore, this variant schedules a redraw itself.
			this.InvalidateVisual();
		}

		/// <summary>
		/// 更新当前渲染表面的图像，但不通知系统内部后续刷新。
		/// </summary>
		private void UpdateCore() {
			// Does not invalidate the visual, so callers already inside OnRender or ForceRender
			// can use it.
			UpdateCore(ScaledSize);
		}

		/// <inheritdoc cref="UpdateCore()"/>
		private void UpdateCore(Size limitedSize) {
			if (!IsFileExists) {
				return;
			}

			var result = GenerateImage(_file, limitedSize, Viewbox);
			_targetImage = result.Item1;
			_naturalSize = result.Item2;
			_lastImageSize = result.Item3;
			_lastDesiredImageSize = IsLoaded ? DesiredImageSize : default;
			UpdateInterpolation(_naturalSize, _lastImageSize);
		}

		/// <summary>
		/// 清除当前缩放上下文实例及其位图布局属性值。
		/// </summary>
		private void ClearRenderState() {
			// With every size back at default, NaturalSize rereads the pool, and RequireRender
			// treats any desired size beyond the 0.5 tolerance as a change.
			_targetImage = null;
			_lastImageSize = default;
			_lastDesiredImageSize = default;
			_naturalSize = default;
		}

		/// <summary>
		/// 当期望尺寸发生变化时请求重新生成图像。要求立即执行或尺寸增大超过一倍时同步更新，否则延迟更新。
		/// </summary>
		private void RequireRender(bool immediately = false) {
			if (!IsFileExists) {
				return;
			}

			var last = _lastDesiredImageSize;
			var desired = DesiredImageSize;
			if (Nearly.Equals(desired, last, 0.5)) {
				return;
			}

			// For example, last 200×150 with desired 450×150 exceeds twice the width, so Update
			// runs now. Desired 300×150 restarts the timer instead. From a default last size, any
			// nonzero desired size updates at once.
			if (immediately || desired.Width > last.Width * 2 || desired.Height > last.Height * 2) {
				if (!_isUpdating) {
					Update();
				}
			} else {
				// Restarting pushes the update to a full ReloadDelay after the latest change,
				// collapsing rapid resizes into one.
				_timer.Stop();
				_timer.Start();
			}
		}

		/// <summary>
		/// 缓存当前图像后清除渲染状态，并重新渲染。
		/// </summary>
		private void InvalidateRender(bool force = false, ReloadMode reloadMode = ReloadMode.Display, double scale = 0d) {
			if (!IsFileExists) {
				return;
			}

			// The outgoing bitmap is held only weakly, so OnRender can reuse it while it is alive
			// without keeping it from collection.
			_cachedBitmapInfo = new Tuple<WeakReference, Size, Size>(new WeakReference(_targetImage), _lastImageSize, _naturalSize);
			ClearRenderState();
			if (force) {
				ForceRender(reloadMode, scale);
				return;
			}

			this.InvalidateVisual();
		}

		/// <summary>
		/// 立即将图像绘制到元素的渲染内容中。
		/// </summary>
		private void ForceRender(ReloadMode reloadMode = ReloadMode.Display, double scale = 0d) {
			if (!IsFileExists) {
				return;
			}

			// A loaded element in Display mode just schedules a normal redraw.
			if (IsLoaded && reloadMode == ReloadMode.Display) {
				this.InvalidateVisual();
				return;
			}

			// Other cases write the render content immediately through the reflected RenderOpen;
			// disposing the context commits the drawing.
			using (var dc = RenderOpen()) {
				if (scale > 0) {
					UpdateCore(RenderSize.ToScaledSize(scale, scale));
				}

				OnRender(dc);
			}
		}

		private DrawingContext RenderOpen() {
			return (DrawingContext)_renderOpenLazy.Value.Invoke(this, null);
		}

		private bool _isLoading;

		/// <summary>
		/// 以设定的最大尺寸为边界，生成一个尽可能大的图像，但图像的实际尺寸只能大于等于原始图像大小的 1/2。
		/// </summary>
		internal Tuple<BitmapSource, Size, Size> GenerateImage(FileSystemInfo file, Size limitedSize, Rect viewbox) {
			// Callers read the tuple as bitmap, natural size and generated size. WhenForceNatural
			// is handed to the pool as its per-request decision callback.
			return Pool.GetImage(file, limitedSize, viewbox, WhenForceNatural);
		}

		/// <summary>
		/// (<see cref="BitmapCachePool.WhenForceNaturalCallback"/>)
		/// 计算这种情况下，即 <b>视图的缩放比是否导致了基于其取得的扩大倍数刚刚超过一倍</b>。
		/// </summary>
		private bool WhenForceNatural(Size naturalSize, Size actualSize) {
			// 解码精度序位很大程度上影响很多中小图像，它们的渲染开销较小，提供了最终控制。
			if (!IsDecodingScaleEnabled ||
			    actualSize.Width > naturalSize.Width / 2 ||
			    actualSize.Height > naturalSize.Height / 2 ||
			    IsSmallEnoughForNaturalRender) {
				// For example, natural 2000×1000 with actual 1100×400 returns true, since 1100 >
				// 1000. Actual 900×400 returns false, because it is within half on both axes and
				// 2,000,000 pixels exceeds 90000.
				return true;
			}

			return false;
		}

		private void UpdateInterpolation(Size naturalSize, Size actualSize) {
			// 约定缩小图像使用最近邻缩放算法。
			if (naturalSize != default && actualSize != default) {
				// Equal or larger bitmaps, or either size unknown, fall through to ClearValue, so
				// the inherited or default scaling mode applies.
				if (actualSize.Width < naturalSize.Width || actualSize.Height < naturalSize.Height) {
					SetValue(RenderOptions.BitmapScalingModeProperty, BitmapScalingMode.NearestNeighbor);
					return;
				}
			}

			ClearValue(RenderOptions.BitmapScalingModeProperty);
		}

		#region Predelayed

		private bool _isDecodingScaleEnabled = true;

		/// <summary>
		/// <b>☆此属性仅用于测试使用。</b>
		/// <para>
		/// 获取或设置是否启用基于 ds 比例因子的增益功能。
		/// </para>
		/// </summary>
		public bool IsDecodingScaleEnabled {
			get => _isDecodingScaleEnabled;
			// Clears the shared pool for every instance and drops the weak cache, so no bitmap
			// made under the old setting is reused.
			set {
				_isDecodingScaleEnabled = value;
				_isRendering = true;
				Pool.Clear();
				_cachedBitmapInfo = null;
				InvalidateRender();
			}
		}

		private event RoutedEventHandler Reloading {
			// Backed by the routed events, so handlers receive only events raised directly on this
			// element.
			add => AddHandler(ReloadingEvent, value);
			remove => RemoveHandler(ReloadingEvent, value);
		}

		private event RoutedEventHandler Reloaded {
			add => AddHandler(ReloadedEvent, value);
			remove => RemoveHandler(ReloadedEvent, value);
		}

		/// <summary>
		/// 按 <paramref name="reloadMode"/> 找出 <paramref name="root"/> 下的图像，以 <paramref name="scale"/> 立即重新生成它们（例如供截图使用），
		/// 在返回的对象释放时恢复正常渲染。
		/// </summary>
		public static IDisposable ReloadAllTemporarily(DependencyObject root, double scale, ReloadMode reloadMode) {
			// The list is materialized so Dispose raises Reloaded on exactly these images, even if
			// the tree changes meanwhile.
			var images = FindImages(root, reloadMode).ToList();
			foreach (var image in images) {
				image.RaiseEvent(new ImageReloadingEventArgs(ReloadingEvent, image) {ReloadMode = reloadMode, Scale = scale});
			}

			return new ReloadScope(images);
		}

		/// <summary>
		/// 立即重新绘制 <paramref name="root"/> 下可视树中的全部图像。
		/// </summary>
		public static void RenderAllManually(DependencyObject root) {
			// No Reloaded follows, so the images stay in whatever state the forced render leaves
			// them.
			foreach (var image in FindImages(root, ReloadMode.OnlyVisualElement)) {
				image.InvalidateRender(true, ReloadMode.OnlyVisualElement);
			}
		}

		/// <summary>
		/// Depth-first walk over the visual tree, plus the logical tree in All mode, with an
		/// explicit stack; the walk runs lazily as the caller enumerates.
		/// </summary>
		private static IEnumerable<FlexibleImage> FindImages(DependencyObject root, ReloadMode reloadMode) {
			var found = new HashSet<FlexibleImage>();
			var pending = new Stack<DependencyObject>();
			pending.Push(root);
			while (pending.Count > 0) {
				var node = pending.Pop();
				// An image is recorded in found before the mode filter, so it is yielded at most
				// once; an excluded lazy image is recorded but never yielded.
				if (node is FlexibleImage image && found.Add(image)
				    && !(reloadMode == ReloadMode.OnlyVisualElementExceptLazy && image.RenderingMode == BitmapRenderingMode.WhenArranged)) {
					yield return image;
				}

				// Children of every visual node are pushed, including those below an image that
				// was just yielded.
				if (node is Visual || node is System.Windows.Media.Media3D.Visual3D) {
					for (var i = 0; i < VisualTreeHelper.GetChildrenCount(node); i++) {
						pending.Push(VisualTreeHelper.GetChild(node, i));
					}
				}

				// Logical children are added only in All mode, reaching content that is not in the
				// visual tree; found keeps images reached both ways from repeating.
				if (reloadMode == ReloadMode.All) {
					foreach (var child in LogicalTreeHelper.GetChildren(node).OfType<DependencyObject>()) {
						pending.Push(child);
					}
				}
			}
		}

		/// <summary>
		/// Disposable returned by ReloadAllTemporarily; disposing it raises Reloaded on the
		/// captured images.
		/// </summary>
		private sealed class ReloadScope : IDisposable {
			private List<FlexibleImage> _images;

			public ReloadScope(List<FlexibleImage> images) => _images = images;

			public void Dispose() {
				var images = _images;
				// The list is nulled before raising, so a second Dispose raises nothing.
				_images = null;
				foreach (var image in images ?? Enumerable.Empty<FlexibleImage>()) {
					image.RaiseEvent(new ImageReloadedEventArgs(ReloadedEvent, image));
				}
			}
		}

		#endregion

		#endregion
	}
}
