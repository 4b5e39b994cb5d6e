/*
 * Drives pen writing on a board. A pool of dynamic renderers draws strokes on the stylus thread,
 * while the UI-thread device handlers claim each stroke's WritingContext and, on Up, turn its
 * collected board-coordinate points into a static ink on the current slide. OnSwitchOn loads the
 * board state, sets the renderer attributes and hooks the board's pan, zoom and enabled changes.
 * OnSwitchOff cancels open strokes, disables the renderers, drops short gesture inks and unhooks
 * those handlers. Virtual hooks around starting, continuing, completing and canceling let derived
 * modes filter points, draw and add the finished element.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Input.StylusPlugIns;
using System.Windows.Media;

using Sytazo.Core;
using Sytazo.Documents;
using Sytazo.IO;
using Sytazo.Paint.Operations;
using Sytazo.Windows.Input;
using Sytazo.Windows.Threading;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 圆珠笔模式。
    /// 所有书写笔均可使用本类。
    /// </summary>
    public class WritingMode : Mode
    {
        /// <summary>
        /// 重用的动态渲染器的最大数量。
        /// </summary>
        /// <remarks>
        /// 重用渲染器可以提高操作的响应时间，一般不需要修改。
        /// </remarks>
        private const int CacheDynamicRenderer = 12;


        /// <summary>
        /// 墨水呈现器。
        /// </summary>
        private InkPresenter _inkPresenter;

        /// <summary>
        /// 动态笔迹渲染器集合。
        /// </summary>
        private List<WritingDynamicRenderer> _inkDynamicRenderers;

        /// <summary>
        /// Holds pen strokes that finished faster than MinDrawingTimeInMilliseconds until their
        /// delayed completion runs or switch-off removes them.
        /// </summary>
        private readonly List<InkRecorder> _shortTimeInks;

        private Board _currentBoard;

        protected BoardState CurrentBoardState { get; private set; }

        /// <summary>
        /// The board is fetched through GetBoard on first use and cached afterwards.
        /// </summary>
        protected Board CurrentBoard => _currentBoard ?? (_currentBoard = GetBoard());

        /// <summary>
        /// 反映画板缩放的数值。
        /// </summary>
        private double _boardScale = 1;

        #region Interpolation Settings 插值参数

        /// <summary>
        /// A pen stroke shorter than this is added to the slide at once, but it is reported
        /// complete only after the rest of the interval has passed.
        /// </summary>
        public double MinDrawingTimeInMilliseconds { get; set; } = 100;

        /// <summary>
        /// The distance threshold passed to BezierInterpolation. FilterStylusPoints divides it by
        /// the board scale.
        /// </summary>
        public double BezierInterpolationThreshold = 3;

        #endregion

        public WritingMode()
        {
            IsElementInteractionEnabled = false;
            IsTouchCursorVisible = false;
            _shortTimeInks = new List<InkRecorder>();
            // The renderers are created once here and reused across switch-ons, and OnSwitchOn
            // only enables and attaches them.
            InitialInkPresenter();
        }

        protected override void OnSwitchOn()
        {
            base.OnSwitchOn();

            // Runs first because it loads CurrentBoardState, which the thickness computation here
            // and the unsubscribe in OnSwitchOff both use.
            UpdateSettings();

            AttachInkPresenter();

            _boardContentScaleProperty = DependencyPropertyDescriptor.FromProperty(Board.ContentScaleProperty, typeof(Board));
            // Both pan and zoom of the board recompute the renderer transform and the ink width.
            _boardContentScaleProperty.AddValueChanged(CurrentBoard, UpdateBoardConentLocation);
            _boardContentOffsetProperty = DependencyPropertyDescriptor.FromProperty(Board.ContentOffsetProperty, typeof(Board));
            _boardContentOffsetProperty.AddValueChanged(CurrentBoard, UpdateBoardConentLocation);
            CurrentBoard.IsEnabledChanged += this.CurrentBoard_IsEnabledChanged;
        }

        protected override void OnSwitchOff()
        {
            base.OnSwitchOff();

            CurrentBoardState.PropertyChanged -= State_PropertyChanged;

            //让一切动态笔迹静默下来.
            _inkDynamicRenderers.ForEach(dy => dy.Enabled = false);

            //清理所有上下文，本来Reset方法会做的事情。
            foreach (var renderer in _inkDynamicRenderers.Where(x => x.WritingContext != null))
            {
                // Open contexts are reported as canceled before Reset clears them, because Reset
                // only drops the context.
                OnWritingCanceled(renderer.WritingContext.DeviceId, null);
            }

            _inkDynamicRenderers.ForEach(dy => dy.Reset());

            DetachInkPresenter();

            RemoveGestureInk();

            _boardContentOffsetProperty.RemoveValueChanged(CurrentBoard, UpdateBoardConentLocation);
            _boardContentScaleProperty.RemoveValueChanged(CurrentBoard, UpdateBoardConentLocation);
            CurrentBoard.IsEnabledChanged -= this.CurrentBoard_IsEnabledChanged;
        }

        /// <summary>
        /// DeviceDown触发逻辑。
        /// </summary>
        /// <param name="e"></param>
        protected sealed override void OnDeviceDown(ModeInputEventArgs e)
        {
            // Down and Move on the UI thread only mark the stroke as claimed. This flag is what
            // keeps OnStylusUpProcessed from canceling the stroke.
            var context = GetWritingContext(e.Id, true);
            if (context != null)
            {
                context.IsProcessedByUI = true;
                context.StylusDevice = (e.OriginEventArgs as StylusEventArgs)?.StylusDevice;
            }
        }

        protected sealed override void OnDeviceMove(ModeInputEventArgs e)
        {
            var context = GetWritingContext(e.Id, true);
            if (context != null)
            {
                context.IsProcessedByUI = true;
                context.StylusDevice = (e.OriginEventArgs as StylusEventArgs)?.StylusDevice;
            }
        }

        /// <summary>
        /// DeviceUp触发逻辑。
        /// </summary>
        protected sealed override void OnDeviceUp(ModeInputEventArgs e)
        {
            var context = GetWritingContext(e.Id, true);
            if (context == null)
            {
                return;
            }
            // The renderer is freed before the canceled check, so a canceled stroke still releases
            // it but adds no ink.
            context.WritingDynamicRenderer.Reset();

            if (context.IsCanceled)
            {
                return;
            }
            context.IsProcessedByUI = true;
            context.StylusDevice = (e.OriginEventArgs as StylusEventArgs)?.StylusDevice;

            // The static ink is built from the board-coordinate points gathered by CollectPoints,
            // not from the view-coordinate points the renderer drew.
            var staticInk = CreateStaticInk(
                    new StylusPointCollection(context.CollectedStylusPoints), context);

            CurrentSlide.Add(staticInk);
            var createTime = context.WritingStartTime;
            var deltaTime = (DateTime.Now - createTime).TotalMilliseconds;
            // With the default 100 ms, a pen stroke that finishes 40 ms after its start is
            // completed by a task after 60 ms. Other device types, and pen strokes of 100 ms or
            // more, complete at once.
            if (e.Type == DeviceType.Pen && deltaTime < MinDrawingTimeInMilliseconds)
            {
                var recorder = new InkRecorder(staticInk, createTime, e.Id);
                this._shortTimeInks.Add(recorder);

                DispatcherTask.Start(this.MinDrawingTimeInMilliseconds - deltaTime, () =>
                {
                    // The task gives up if the slide is gone or if switch-off already cleared the
                    // recorder, so such an ink is never completed.
                    if (this.CurrentSlide == null) return;

                    if (!this._shortTimeInks.Contains(recorder)) return;

                    this._shortTimeInks.Remove(recorder);
                    OnWritingCompleted(e.Id, staticInk);
                });
            }
            else
            {
                OnWritingCompleted(e.Id, staticInk);
            }
        }

        protected virtual Element CreateStaticInk(StylusPointCollection points, WritingContext context)
        {
            // The static stroke takes the board state and the renderer's FitToCurve setting, and
            // it gets a fresh 32-digit hex id.
            var wrapper = new Ink(new HardPenStroke(points, CurrentBoardState)
            {
                DrawingAttributes = { FitToCurve = context.DrawingAttributes.FitToCurve }
            });

            wrapper.SetId(Guid.NewGuid().ToString("N"));

            return wrapper;
        }

        protected internal virtual void OnWritingStarting(RawStylusInput rawStylusInput, WritingContext context)
        {
        }

        protected internal virtual void OnWritingStarted(RawStylusInput rawStylusInput, WritingContext context)
        {
        }

        protected internal virtual void OnWritingContinued(RawStylusInput rawStylusInput, WritingContext context)
        {
        }

        protected internal virtual void OnWritingCompleting(RawStylusInput rawStylusInput, WritingContext context)
        {
        }

        protected internal virtual void OnWritingCanceled(int deviceId, Element ink)
        {
        }

        /// <summary>
        /// Overrides that do not call this base method add no undo entry for the ink.
        /// </summary>
        protected internal virtual void OnWritingCompleted(int deviceId, Element ink)
        {
            InsertOperation(ink);
        }

        protected internal virtual StylusPointCollection FilterStylusPoints(
            StylusPointCollection points, WritingContext context)
        {
            // Both thresholds shrink as the board zooms in because the points are in board
            // coordinates. At scale 2 the default 3 becomes 1.5 and the pressure threshold becomes
            // 0.25.
            double pressureInterpolateThreshold = 0.5 / this._boardScale;
            double bezierInterpolationThreshold = BezierInterpolationThreshold / this._boardScale;

            return BezierInterpolation.Interpolate(points, context.CollectedStylusPoints,
                bezierInterpolationThreshold, pressureInterpolateThreshold);
        }

        protected internal virtual void OnDynamicRenderering(WritingContext writingContext, DrawingContext drawingContext,
            StylusPointCollection stylusPoints, System.Windows.Media.Geometry geometry, Brush fillBrush)
        {
            // The default drawing fills the stroke geometry with no outline pen.
            drawingContext.DrawGeometry(fillBrush, null, geometry);
        }

        /// <summary>
        /// 初始化动态书写
        /// </summary>
        private void InitialInkPresenter()
        {
            _inkPresenter = new InkPresenter();
            _inkDynamicRenderers = new List<WritingDynamicRenderer>();

            //缓存最多的渲染器数量，这样，可以随意切换笔迹颜色
            //要求后续重用渲染器的时候清洗上下文。
            for (int i = 0; i < CacheDynamicRenderer; i++)
            {
                // Each renderer's visual is attached to the one shared InkPresenter, which
                // AttachInkPresenter places in the board's ink panel.
                AddDynamicRenderer();
            }
        }

        private void UpdateSettings()
        {
            CurrentBoardState = Board.GetState(CurrentSlide);
            UpdateDynamicRendererDrawingAttributes();

            // Unsubscribing first keeps a single handler when the same state object is loaded
            // again on a later switch-on.
            CurrentBoardState.PropertyChanged -= State_PropertyChanged;
            CurrentBoardState.PropertyChanged += State_PropertyChanged;
        }

        private void RemoveGestureInk()
        {
            foreach (InkRecorder stroke in _shortTimeInks)
            {
                // Only strokes still inside their delay window are removed from the slide and
                // canceled. The list is cleared anyway, so every pending delayed completion finds
                // its recorder gone.
                if (stroke.CreationTime.IsWithin(MinDrawingTimeInMilliseconds))
                {
                    CurrentSlide.Remove(stroke.Ink);
                    OnWritingCanceled(stroke.DeviceId, stroke.Ink);
                }
            }

            _shortTimeInks.Clear();
        }

        private void InsertOperation(Element element)
        {
            var provider = Board.GetUndoRedoProvider(CurrentSlide);
            // Without a provider, no undo entry is made.
            provider?.Insert(new AddElementsOperation(CurrentSlide, element));
        }

        /// <summary>
        /// State的状态发生变更的时候修改渲染器的属性。
        /// </summary>
        private void State_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateDynamicRendererDrawingAttributes();
        }

        /// <summary>
        /// 控制是否拦截操作
        /// </summary>
        private void CurrentBoard_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            foreach (WritingDynamicRenderer inkDynamicProcessor in _inkDynamicRenderers)
            {
                // Marks device ids -1 to 99 as waiting on every pooled renderer, so no Move can
                // start a stroke until a Down of that device clears the flag.
                for (int i = -1; i < 100; i++)
                {
                    inkDynamicProcessor.SetIsWaitingForDownToActivate(i, true);
                }
            }
        }

        /// <summary>
        /// 绑定InkPresenter并注册抓取触控笔点和渲染笔迹的功能代码
        /// </summary>
        private void AttachInkPresenter()
        {
            var stylusPlugInCollection = CurrentBoard.GetStylusPlugins();

            foreach (WritingDynamicRenderer inkDynamicProcessor in _inkDynamicRenderers)
            {
                // Each renderer is enabled and added to the board's plug-in collection only if it
                // is missing, so repeated switch-ons do not duplicate it.
                inkDynamicProcessor.Enabled = true;
                if (!stylusPlugInCollection.Contains(inkDynamicProcessor))
                    stylusPlugInCollection.Add(inkDynamicProcessor);
            }

            if (!CurrentBoard.InkPanel.Children.Contains(_inkPresenter))
                CurrentBoard.InkPanel.Children.Add(_inkPresenter);
        }

        /// <summary>
        /// 取消绑定InkPresenter并注销抓取触控笔点和渲染笔迹的功能代码
        /// </summary>
        private void DetachInkPresenter()
        {
            var stylusPlugInCollection = CurrentBoard.GetStylusPlugins();

            foreach (WritingDynamicRenderer inkDynamicRenderer in _inkDynamicRenderers)
            {
                if (stylusPlugInCollection.Contains(inkDynamicRenderer))
                {
                    inkDynamicRenderer.Enabled = false;
                    //不允许移动，因为本渲染器是在使用O(n)的值匹配开销。
                }
            }

            if (CurrentBoard.InkPanel.Children.Contains(_inkPresenter))
            {
                CurrentBoard.InkPanel.Children.Remove(_inkPresenter);
            }
        }

        /// <summary>
        /// 添加动态笔迹渲染器并添加到管理器内部
        /// </summary>
        private void AddDynamicRenderer()
        {
            var inkDynamicRenderer = CreateDynamicRenderer();
            _inkPresenter.AttachVisuals(inkDynamicRenderer.RootVisual, inkDynamicRenderer.DrawingAttributes);
            _inkDynamicRenderers.Add(inkDynamicRenderer);
        }

        /// <summary>
        /// 所有动态渲染器都调用此方法，修改其属性
        /// </summary>
        private WritingDynamicRenderer CreateDynamicRenderer()
        {
            return new WritingDynamicRenderer(this);
        }

        private void UpdateDynamicRendererDrawingAttributes()
        {
            var scale = Board.GetContentScale(CurrentSlide);
            var position = Board.GetContentOffset(CurrentSlide);

            var matrix = new Matrix();
            // Translating and then scaling maps a view point p to (p - offset) / scale. With
            // offset (20, 10) and scale 4, the point (60, 50) becomes (10, 10).
            matrix.Translate(-position.X, -position.Y);
            matrix.Scale(1 / scale, 1 / scale);
            _boardScale = scale;

            // The dynamic ink is drawn in view coordinates, so its width is the board thickness
            // times the scale: thickness 2 at scale 1.5 draws 3 wide.
            double thickness = CurrentBoardState.InkThickness * scale;
            Color color = CurrentBoardState.InkColor;

            _inkDynamicRenderers.ForEach(dy =>
            {
                dy.DrawingAttributes.Width = thickness;
                dy.DrawingAttributes.Height = thickness;
                dy.DrawingAttributes.Color = color;

                dy.TransformFromBoard = matrix;
            });
        }

        /// <summary>
        /// 当画板缩放和移动的时候，修改笔迹的缩放矩阵。
        /// </summary>
        private void UpdateBoardConentLocation(object sender, EventArgs eventArgs)
        {
            UpdateDynamicRendererDrawingAttributes();
        }

        /// <summary>
        /// 根据给出的Id寻找对应的<see cref="WritingContext"/>（对于书写器，输入属于设备。书写器采用设备Id作为句柄。）
        /// 此方法只能用ui线程调用。非界面线程调用应慎重。
        /// </summary>
        /// <param name="deviceId">设备ID。</param>
        /// <param name="onUIThread">仅使用在UI线程上使用的<see cref="WritingContext"/>，这往往涉及界面上的状态管理。</param>
        internal WritingContext GetWritingContext(int deviceId, bool onUIThread = false)
        {
            if (deviceId == -1)
            {
                //此Id表示Sender.dll没有读取到WinTab。我们应该默认指向0，以保证和电容笔、手指、鼠标的兼容性。
                deviceId = 0;
            }

            //书写模式使用设备Id作为句柄
            //有句柄设备不存在的，设备、渲染器、上下文不一定同步，但是肯定有设备，只不过可能不存在上下文。
            lock (_inkDynamicRenderers)
            {
                //树结构比较好，以后可以被访问，使用搜索算法；这个场景不会经常使用，暂时用最小开销的遍历方法。
                //避免重复Down的时候，这个规则就跳过未结算的渲染器。
                if (onUIThread)
                {
                    // On the UI thread every context of the device counts, including contexts past
                    // their dynamic Up, and the one with the earliest FirstTimestamp wins.
                    return _inkDynamicRenderers.Where(x =>
                            {
                                var context = x.WritingContext;
                                if (context == null)
                                    return false;
                                return context.DeviceId == deviceId;
                            }).OrderBy(x => x.WritingContext.FirstTimestamp).FirstOrDefault()
                        ?.WritingContext;
                }
                else
                {
                    // Off the UI thread the first renderer whose context belongs to this device
                    // and has not yet seen Up is taken, so the stylus-thread handlers only find
                    // strokes still in progress.
                    return _inkDynamicRenderers.FirstOrDefault(x =>
                    {
                        var context = x.WritingContext;
                        return context != null && context.DeviceId == deviceId
                                               && x.WritingContext?.IsDynamicUpTriggered == false;
                    })?.WritingContext;
                }
            }
        }

        /// <summary>
        /// Set on switch-on and used on switch-off to remove the same pan and zoom handlers.
        /// </summary>
        private DependencyPropertyDescriptor _boardContentScaleProperty;
        private DependencyPropertyDescriptor _boardContentOffsetProperty;
    }
}
