/*
 * Runs a pen-writing mode that shows live strokes through a pool of stylus-plugin renderers and
 * turns each finished stroke into an ink element on the current slide. Switching on adds InkPanel
 * to the board, loads the slide's ink settings, and registers the renderers and their presenter.
 * It also ties the board's scale, offset and enabled state to updates of the renderers. Device
 * down, move and up events find the renderer context for the device id, and on up the collected
 * points become a static ink that is added to the slide and then passed to OnWritingCompleted for
 * undo recording. Switching off reports active strokes as canceled, resets and detaches the
 * renderers, and drops pending short mouse strokes.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Input.StylusPlugIns;
using System.Windows.Media;
using System.Windows.Threading;

using Sytazo.Paint.Framework;
using Sytazo.Paint.Settings;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Framework.Operations;
using Sytazo.Documents;
using Sytazo.Windows.Threading;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Inks
{
    public class WritingMode :
        WritingPenMode,
        IPenMode
    {
        //动态渲染器的数量
        private const int DYNAMIC_RENDERER_CNT = 20;

        /// <summary>
        /// 挂载到画板的 Visual，其中动态渲染器在这里显示
        /// </summary>
        private InkPresenter _inkPresenter;

        /// <summary>
        /// Holds inks from mouse strokes shorter than MinDrawingTimeInMilliseconds whose completion
        /// is delayed; whether an entry is still in this list decides if the delayed task records
        /// it.
        /// </summary>
        private readonly List<InkRecorder> _inkRecorders;

        /// <summary>
        /// Filled on first read of CurrentBoard through GetBoard and then kept, so this instance
        /// stays bound to that first board.
        /// </summary>
        private Board? _currentBoard;

        //动态渲染器，用于动态渲染书写内容。
        private List<WritingDynamicRenderer> _dynamicRenderers;

        //画板缩放与偏移的依赖属性监听器
        private DependencyPropertyDescriptor _boardContentScaleProperty;
        /// <summary>
        /// Assigned in OnSwitchOn and kept so that OnSwitchOff can remove the same handlers from
        /// the same board.
        /// </summary>
        private DependencyPropertyDescriptor _boardContentOffsetProperty;

        /// <summary>
        /// Taken from the current slide in UpdateSettings; its PropertyChanged event drives
        /// renderer attribute updates.
        /// </summary>
        private InkBoardSettings _inkBoardSettings;

        //是否忽略
        private bool _isImmediateApplicationRequest;

        /// <summary>
        /// Backing delegates for the protected DeviceDown, DeviceMove and DeviceUp events; each
        /// OnDevice method raises its event last, after the context has been updated.
        /// </summary>
        private EventHandler<ModeInputEventArgs>? _deviceDown;
        private EventHandler<ModeInputEventArgs>? _deviceMove;
        private EventHandler<ModeInputEventArgs>? _deviceUp;

        /// <summary>
        /// 画板的墨水设置。
        /// </summary>
        protected InkBoardSettings CurrentInkBoardSettings
        {
            get => _inkBoardSettings;
            private set => _inkBoardSettings = value;
        }

        /// <summary>
        /// 获取当前正在操作的画板。
        /// </summary>
        protected Board CurrentBoard => _currentBoard ??= GetBoard();

        /// <summary>
        /// 最小的落墨事件（单位：毫秒）
        /// </summary>
        public double MinDrawingTimeInMilliseconds { get; set; } = 100;

        /// <summary>
        /// 挂载屏幕的Visual
        /// </summary>
        public Canvas InkPanel { get; set; } = new();

        /// <summary>
        /// Content scale captured by the last UpdateDynamicRendererDrawingAttributes call;
        /// FilterStylusPoints divides its thresholds by it.
        /// </summary>
        private double _boardLockedScale = 1;

        /// <summary>
        /// Base smoothing threshold in board units at scale 1; the value in use shrinks as the
        /// board zooms in.
        /// </summary>
        public double BezierInterpolationThreshold = 3;

        public WritingMode()
        {
            _inkRecorders = new List<InkRecorder>();

            // The full renderer pool and presenter are built here, so they exist before any
            // switch-on and are reused across switches.
            InitialInkPresenter();
        }

        /// <summary>
        /// 切换启动墨水书写模式时用到。
        /// </summary>
        protected override void OnSwitchOn()
        {
            // InkPresenter 界面层被作为一个Element被加到Board的内部工具元素里，在这个 `OnSwitchOn` 逻辑下执行加载逻辑。
            if (!CurrentBoard.ContainsBoardUtilitiesElement(InkPanel))
            {
                // Only added when missing, so repeated switch-ons do not add the panel twice;
                // switch-off leaves the panel in place and only removes the presenter from it.
                CurrentBoard.AddBoardUtilitiesElement(InkPanel);
            }

            base.OnSwitchOn();

            //加载绘制属性
            UpdateSettings();

            //加载墨水显示Visual
            AttachInkPresenter();

            //注册不同比例下画板绘制尺寸变化
            _boardContentScaleProperty = DependencyPropertyDescriptor.FromProperty(Board.ContentScaleProperty, typeof(Board));
            // Scale and offset changes share one handler, which recomputes the board-to-ink
            // transform and the live stroke thickness.
            _boardContentScaleProperty.AddValueChanged(CurrentBoard, UpdateBoardConentLocation);
            _boardContentOffsetProperty = DependencyPropertyDescriptor.FromProperty(Board.ContentOffsetProperty, typeof(Board));
            _boardContentOffsetProperty.AddValueChanged(CurrentBoard, UpdateBoardConentLocation);
            // Any change of the board's enabled state makes every renderer wait for a fresh down
            // before drawing again.
            CurrentBoard.IsEnabledChanged += CurrentBoard_IsEnabledChanged;
        }

        /// <summary>
        /// 切换书写模式下，切换到其它模式的时候调用。用于做清理。
        /// </summary>
        protected override void OnSwitchOff()
        {
            base.OnSwitchOff();

            //解除设置变化的关联
            CurrentInkBoardSettings.PropertyChanged -= State_PropertyChanged;

            //关闭动态渲染器
            _dynamicRenderers.ForEach(dy => dy.Enabled = false);
            // Renderers are disabled first so they take no new input, then each one still holding
            // a context is reported as canceled with no ink; this loop reads WritingContext before
            // Reset is called.
            foreach (var context in _dynamicRenderers.Where(x => x.WritingContext != null))
            {
                OnWritingCanceled(context.WritingContext!.DeviceId, null);
            }
            //重置动态渲染器的笔迹
            _dynamicRenderers.ForEach(dy => dy.Reset());

            //清理界面动态渲染。
            DetachInkPresenter();

            // Removes short mouse strokes that are still pending, so their delayed completion
            // tasks find nothing to record.
            RemoveGestureInk();

            //移除不同比例下画板绘制尺寸变化
            _boardContentOffsetProperty.RemoveValueChanged(CurrentBoard, UpdateBoardConentLocation);
            _boardContentScaleProperty.RemoveValueChanged(CurrentBoard, UpdateBoardConentLocation);
            CurrentBoard.IsEnabledChanged -= CurrentBoard_IsEnabledChanged;
        }

        /// <inheritdoc/>
        protected sealed override void OnDeviceDown(ModeInputEventArgs e)
        {
            // With onUIThread true the lookup returns the earliest-started context for this
            // device, whether or not its dynamic up has fired.
            var context = GetWritingContext(e.Id, true);
            if (context != null)
            {
                context.IsProcessedByUI = true;

                // 记录笔在落墨时的状态
                context.StylusDevice = (e.OriginEventArgs as StylusEventArgs)?.StylusDevice;
            }
            // Raised even when no context matched the device.
            _deviceDown?.Invoke(this, e);
        }

        /// <inheritdoc/>
        protected sealed override void OnDeviceMove(ModeInputEventArgs e)
        {
            var context = GetWritingContext(e.Id, true);
            if (context != null)
            {
                context.IsProcessedByUI = true;

                // 记录笔在落墨时的状态
                context.StylusDevice = (e.OriginEventArgs as StylusEventArgs)?.StylusDevice;
            }

            _deviceMove?.Invoke(this, e);
        }

        /// <summary>
        /// 设备抬起触发。
        /// </summary>
        /// <param name="e"></param>
        protected sealed override void OnDeviceUp(ModeInputEventArgs e)
        {
            // A text-input virtual device sets ShouldIgnoreOnce, which is only set here; the rest
            // of the up handling continues unchanged.
            if (e.VirtualType == VirtualDeviceType.TextInput)
            {
                ShouldIgnoreOnce = true;
            }

            var context = GetWritingContext(e.Id, true);
            // No context means no stroke was captured, so no ink is created and only the event is
            // raised.
            if (context == null)
            {
                _deviceUp?.Invoke(this, e);
                return;
            }

            //重置书写状态
            context.WritingDynamicRenderer.Reset();
            // The renderer is reset in every case, but a canceled stroke produces no ink.
            if (context.IsCanceled)
            {
                _deviceUp?.Invoke(this, e);
                return;
            }

            //标记已由界面线程处理
            context.IsProcessedByUI = true;

            //对笔输入事件相关状态记录
            context.StylusDevice = (e.OriginEventArgs as StylusEventArgs)?.StylusDevice;

            // 在 ISlide 对象上创建墨水对象
            Element ink = CreateStaticInk(
                new StylusPointCollection(context.CollectedStylusPoints),
                context);

            // The ink goes onto the slide at once, so it is visible even while undo recording is
            // delayed.
            CurrentSlide!.Add(ink);

            var startTime = context.WritingStartTime;

            //计算落墨持续时间
            var lastMilliseconds = (DateTime.Now - startTime).TotalMilliseconds;
            // Example: with the default 100 ms, a 40 ms mouse stroke is stored as a recorder and
            // its completion is scheduled 60 ms later.
            if (e.Type == DeviceType.Mouse && lastMilliseconds < MinDrawingTimeInMilliseconds)
            {
                InkRecorder inkRecord = new InkRecorder(ink, startTime, e.Id);
                _inkRecorders.Add(inkRecord);
                DispatcherTask.Start(
                    MinDrawingTimeInMilliseconds - lastMilliseconds,
                    () =>
                    {
                        // If the slide is gone by the time the delay ends, nothing is recorded.
                        if (CurrentSlide == null)
                        {
                            return;
                        }
                        // 后续鼠标动作没有被记录下来
                        if (!_inkRecorders.Contains(inkRecord))
                        {
                            return;
                        }
                        _inkRecorders.Remove(inkRecord);
                        OnWritingCompleted(e.Id, ink);
                    });
            }
            else
            {
                // Pen, touch and longer mouse strokes have their completion queued on the current
                // dispatcher, so it runs after this handler returns.
                Dispatcher
                    .CurrentDispatcher
                    .InvokeAsync(() => OnWritingCompleted(e.Id, ink));
            }

            _deviceUp?.Invoke(this, e);
        }

        /// <summary>
        /// Backed by _isImmediateApplicationRequest; this file only sets it, in OnDeviceUp.
        /// </summary>
        internal bool ShouldIgnoreOnce
        {
            get => _isImmediateApplicationRequest;
            set => _isImmediateApplicationRequest = value;
        }

        /// <summary>
        /// Builds a hard-pen stroke from the given points and the current ink settings, copying
        /// only FitToCurve from the context's drawing attributes. Each call assigns a new GUID in
        /// "N" format (32 hex digits, no hyphens) as the element id.
        /// </summary>
        protected virtual Element CreateStaticInk(StylusPointCollection points, WritingContext context)
        {
            Ink ink = new Ink(
                new HardPenStroke(points, CurrentInkBoardSettings)
                {
                    DrawingAttributes =
                    {
                        FitToCurve = context.DrawingAttributes.FitToCurve,
                    },
                });

            ink.SetId(Guid.NewGuid().ToString("N"));

            return ink;
        }

        /// <summary>
        /// 当手写开始前调用此方法。
        /// </summary>
        /// <param name="rawStylusInput">Stylus1内置输入类，在.NET5/6里和WPF模式的InkCanvas中也是同一个内部的StylusPlugIn。</param>
        /// <param name="context">手写上下文</param>
        protected internal virtual void OnWritingStarting(
            RawStylusInput rawStylusInput,
            WritingContext context)
        {
        }

        /// <summary>
        /// 开始启动手写的时候调用此方法。
        /// </summary>
        /// <param name="rawStylusInput">Stylus1内置输入类，在.NET5/6里和WPF模式的InkCanvas中也是同一个内部的StylusPlugIn。</param>
        /// <param name="context">手写上下文</param>
        protected internal virtual void OnWritingStarted(
            RawStylusInput rawStylusInput,
            WritingContext context)
        {
        }

        /// <summary>
        /// 手写输入触发时候调用此方法。
        /// </summary>
        /// <param name="rawStylusInput">Stylus1内置输入类，在.NET5/6里和WPF模式的InkCanvas中也是同一个内部的StylusPlugIn。</param>
        /// <param name="context">手写上下文</param>
        protected internal virtual void OnWritingContinued(
            RawStylusInput rawStylusInput,
            WritingContext context)
        {
        }

        /// <summary>
        /// 当结束手写的时候调用。
        /// </summary>
        /// <param name="rawStylusInput">Stylus1内置输入类，在.NET5/6里和WPF模式的InkCanvas中也是同一个内部的StylusPlugIn。</param>
        /// <param name="context">手写上下文</param>
        protected internal virtual void OnWritingCompleting(
            RawStylusInput rawStylusInput,
            WritingContext context)
        {
        }

        /// <summary>
        /// 笔迹手势取消时触发。
        /// </summary>
        /// <param name="deviceId">设备编号。</param>
        /// <param name="ink">手势的笔迹。</param>
        protected internal virtual void OnWritingCanceled(int deviceId, Element? ink)
        {
        }

        /// <summary>
        /// 笔迹手势结束时触发。
        /// </summary>
        /// <param name="deviceId">设备编号。</param>
        /// <param name="ink">手势的笔迹。</param>
        protected internal virtual void OnWritingCompleted(int deviceId, Element? ink)
        {
            // The ink is already on the slide from OnDeviceUp, so this step only records an undo
            // operation; an override that skips base records none.
            InsertOperation(ink);
        }

        /// <summary>
        /// 贝赛尔插值平滑算法操作。
        /// </summary>
        protected internal virtual StylusPointCollection FilterStylusPoints(StylusPointCollection points, WritingContext context)
        {
            // Both limits scale inversely with zoom. Example: at board scale 2 the cutoff speed is
            // 0.25 DIP per ms and the default threshold 3 becomes 1.5.
            double cutoffSpeedInDipsPerMS = 0.5 / _boardLockedScale;
            double bezierThreshold = BezierInterpolationThreshold / _boardLockedScale;

            var rawPoints = context.CollectedStylusPoints;
            // Passes both the incoming batch and the context's full collected points to the
            // interpolation.
            return BezierInterpolation.Interpolate(points, rawPoints, bezierThreshold, cutoffSpeedInDipsPerMS);
        }
        protected internal virtual void OnDynamicRenderering(WritingContext writingContext, DrawingContext drawingContext, StylusPointCollection stylusPoints, Geometry geometry, Brush? fillBrush)
        {
            // Fills the stroke geometry with no outline pen; fillBrush may be null.
            drawingContext.DrawGeometry(fillBrush, null, geometry);
        }

        /// <summary>
        /// Lets subclasses observe raw device events after the writing context for the device has
        /// been updated.
        /// </summary>
        protected event EventHandler<ModeInputEventArgs> DeviceDown
        {
            add => _deviceDown += value;
            remove => _deviceDown -= value;
        }

        protected event EventHandler<ModeInputEventArgs> DeviceMove
        {
            add => _deviceMove += value;
            remove => _deviceMove -= value;
        }

        protected event EventHandler<ModeInputEventArgs> DeviceUp
        {
            add => _deviceUp += value;
            remove => _deviceUp -= value;
        }

        //InkPresenter 初始化
        private void InitialInkPresenter()
        {
            // Builds DYNAMIC_RENDERER_CNT renderers, each with its visual attached to this single
            // presenter.
            _inkPresenter = new InkPresenter();
            _dynamicRenderers = new List<WritingDynamicRenderer>();
            for (int i = 0; i < DYNAMIC_RENDERER_CNT; i++)
            {
                AddDynamicRenderer();
            }
        }

        /// <summary>
        /// 获取当前的画布属性。
        /// </summary>
        private void UpdateSettings()
        {
            // Reads the settings from the current slide, so a slide must be set before switch-on.
            var settings = CurrentSlide!.GetSettings<InkBoardSettings>();
            CurrentInkBoardSettings = settings;

            UpdateDynamicRendererDrawingAttributes();

            CurrentInkBoardSettings.PropertyChanged -= State_PropertyChanged;
            // Removing the handler before adding it keeps repeated switch-ons from subscribing
            // twice to the same settings object.
            CurrentInkBoardSettings.PropertyChanged += State_PropertyChanged;
        }

        /// <summary>
        /// 移除捕获器关联的书写动作
        /// </summary>
        private void RemoveGestureInk()
        {
            foreach (var recoder in _inkRecorders)
            {
                // Only recorders that IsWithin reports as inside MinDrawingTimeInMilliseconds are
                // taken off the slide and reported as canceled; the rest stay on the slide.
                if (recoder.CreationTime.IsWithin(MinDrawingTimeInMilliseconds))
                {
                    CurrentSlide!.Remove(recoder.Ink);
                    OnWritingCanceled(recoder.DeviceId, recoder.Ink);
                }
            }
            // The whole list is cleared either way, so every pending delayed task returns without
            // recording.
            _inkRecorders.Clear();
        }

        /// <summary>
        /// 记录添加新笔迹的操作 即手动改变画板状态，用于回撤
        /// </summary>
        private void InsertOperation(Element? element)
        {
            // If the board gives no undo provider for the slide, the null-conditional call skips
            // recording.
            Board
                .GetUndoRedoProvider(CurrentSlide!)?
                .Insert(new AddElementsOperation(CurrentSlide!, element!));
        }

        /// <summary>
        /// 监听mode的设置属性变化
        /// </summary>
        private void State_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Any settings property change refreshes thickness, color and transform on all
            // renderers.
            UpdateDynamicRendererDrawingAttributes();
        }

        /// <summary>
        /// 监听画布是否可用变化
        /// </summary>
        private void CurrentBoard_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _dynamicRenderers.ForEach(dynamicRenderer =>
            {
                // Covers device ids -1 through 99 inclusive; renderers for ids outside that range
                // are not marked.
                for (int i = -1; i < 100; i++)
                {
                    dynamicRenderer.SetIsWaitingForDownToActivate(i, true);
                }
            });
        }

        /// <summary>
        /// 将 InkPresenter 对象贴到图层上。
        /// </summary>
        private void AttachInkPresenter()
        {
            // Enables every renderer and adds it to the board's stylus plugins only when missing,
            // so repeated attaches do not register it twice.
            var plugins = CurrentBoard!.GetStylusPlugins();
            _dynamicRenderers.ForEach(dy =>
            {
                dy.Enabled = true;
                if (!plugins.Contains(dy))
                {
                    plugins.Add(dy);
                }
            });

            if (!InkPanel!.Children.Contains(_inkPresenter!))
            {
                InkPanel!.Children.Add(_inkPresenter!);
            }
        }

        /// <summary>
        /// 将 InkPresenter 对象从图层上卸下
        /// </summary>
        private void DetachInkPresenter()
        {
            var plugins = CurrentBoard!.GetStylusPlugins();
            _dynamicRenderers.ForEach(dy =>
            {
                // Only renderers found in the plugin collection are disabled; they stay registered
                // and are re-enabled by the next attach.
                if (plugins.Contains(dy))
                {
                    dy.Enabled = false;
                }
            });
            if (InkPanel!.Children.Contains(_inkPresenter))
            {
                InkPanel!.Children.Remove(_inkPresenter);
            }
        }

        private void AddDynamicRenderer()
        {
            WritingDynamicRenderer dynamicRenderer = CreateDynamicRenderer();
            // The renderer's root visual is attached to the shared presenter together with its
            // DrawingAttributes.
            _inkPresenter.AttachVisuals(dynamicRenderer.RootVisual, dynamicRenderer.DrawingAttributes);
            _dynamicRenderers.Add(dynamicRenderer);
        }

        private WritingDynamicRenderer CreateDynamicRenderer()
        {
            return new WritingDynamicRenderer(this);
        }

        /// <summary>
        /// 更新动态渲染的笔迹属性。
        /// </summary>
        private void UpdateDynamicRendererDrawingAttributes()
        {
            double boardScale = Board.GetContentScale(CurrentSlide!);
            var boardOffset = Board.GetContentOffset(CurrentSlide!);

            // Translating first and scaling second maps a board point to ink space. Example: with
            // offset (100,50) and scale 2, the point (300,150) becomes (200,100) and then
            // (100,50).
            var boardInkMatrix = new Matrix();
            boardInkMatrix.Translate(-boardOffset.X, -boardOffset.Y);
            boardInkMatrix.Scale(1.0 / boardScale, 1.0 / boardScale);
            _boardLockedScale = boardScale;

            // Live strokes are drawn in screen units, so board thickness is multiplied by scale.
            // Example: thickness 2, InkScale 1.5 and scale 2 give 6.
            double inkThickness = CurrentInkBoardSettings.InkThickness * CurrentInkBoardSettings.InkScale * boardScale;

            var inkColor = CurrentInkBoardSettings.InkColor;

            _dynamicRenderers.ForEach(dy =>
            {
                dy.DrawingAttributes.Width = inkThickness;
                dy.DrawingAttributes.Height = inkThickness;
                dy.DrawingAttributes.Color = inkColor;
                // Every renderer in the pool gets the same transform, thickness and color.
                dy.TransformFromBoard = boardInkMatrix;
            });
        }

        /// <summary>
        /// 当画布的信息更迭的触发。
        /// </summary>
        private void UpdateBoardConentLocation(object? sender, EventArgs eventArgs)
        {
            // Board scale or offset changes reuse the full attribute refresh.
            UpdateDynamicRendererDrawingAttributes();
        }

        /// <summary>
        /// 获取输入事件上下文。
        /// </summary>
        /// <remarks>
        /// 不同设备事件都会创建一个输入上下文，这里如果指定设备
        /// 编号（即指定一个处理笔迹的 Renderer），那么返回匹配的
        /// 上下文，否则返回第一个处理笔迹的上下文。
        /// </remarks>
        internal WritingContext? GetWritingContext(int deviceId, bool onUIThread = false)
        {
            // Device id -1 is looked up as device 0.
            if (deviceId == -1)
            {
                deviceId = 0;
            }

            // The lock on the renderer list guards lookups made with either value of onUIThread.
            lock (_dynamicRenderers)
            {
                if (onUIThread)
                {
                    // Among renderers whose context has this device id, the one with the smallest
                    // FirstTimestamp wins; null is returned when none match.
                    var renderer = _dynamicRenderers
                        .Where(x =>
                        {
                            WritingContext? writer = x.WritingContext;
                            if (writer == null)
                            {
                                return false;
                            }
                            return writer.DeviceId == deviceId;
                        })
                        .OrderBy(x => x.WritingContext!.FirstTimestamp)
                        .FirstOrDefault();
                    return renderer?.WritingContext;
                }
                else
                {
                    // The first renderer in list order whose context has this device id and whose
                    // dynamic up has not fired yet; null when none match.
                    var renderer = _dynamicRenderers
                        .FirstOrDefault(x =>
                        {
                            WritingContext? writer = x.WritingContext;
                            return writer != null &&
                                writer.DeviceId == deviceId &&
                                x.WritingContext?.IsDynamicUpTriggered == false;
                        });
                    return renderer?.WritingContext;
                }
            }
        }

    }
}
