/*
 * Turns raw pen and touch packets from the stylus input thread into live ink. Each Down, Move and
 * Up is matched to a per-device StrokeInfo held in a locked list, and the drawing work is posted
 * at Send priority to the dispatcher that owns that stroke's container visual. InkRenderer feeds
 * each stroke's points into a tip builder. Every segment the builder releases becomes a
 * StrokeVisual, and the unreleased tail is redrawn as the tip. When a stroke ends it is handed to
 * the IInkSynchronizer and StrokesCollected is raised. Mouse input (ids -1 and 0) skips the list
 * and dispatcher and draws on the calling thread; Init must run before input arrives so that
 * Render is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Input.StylusPlugIns;
using System.Windows.Media;
using System.Windows.Threading;
using Sytazo.ComponentModel;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Internal.Ink;
using Sytazo.Paint.Inks.Visual_;
using Sytazo.Paint.Settings;
using Sytazo.Threading;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// The instance is both the stylus plug-in and the IInkStrokeTipBuilderBuilder stored in every
    /// InkRenderInfo it creates, so overriding GetInkStrokeTipBuilder changes how the tip of every
    /// stroke is built.
    /// </summary>
    public class DynamicRenderer : StylusPlugIn, DynamicRenderer.IInkStrokeTipBuilderBuilder, IInkDryCanvas
    {
        /// <summary>
        /// Created only when DebuggingProperties.IsDebug was true at construction; otherwise it
        /// stays null and every ?. call on it does nothing.
        /// </summary>
        [CanBeNull]
        private readonly DebugDynamicRendererLogger? _debugLogger = null;

        private readonly bool _isDebugging;

        /// <summary>
        /// Supplies the ink color of the settings installed by the constructor, and is the fill
        /// brush until that first settings update replaces it.
        /// </summary>
        private static readonly SolidColorBrush DefaultSolidColorBrush = Brushes.Black;

        private SolidColorBrush _fillSolidColorBrush = DefaultSolidColorBrush;

        /// <summary>
        /// 在由于鼠标而触发笔剐蹭事件时
        /// 设置鼠标的 <see cref="StylusDevice.Id"/> 为 -1
        /// </summary>
        public const int MouseId = -1;

        /// <summary>
        /// Consulted only by the OnStylus* overrides, and only for device id 0; id -1 is not gated
        /// by it.
        /// </summary>
        private bool _allowsMouseInput = true;

        /// <summary>
        /// Live touch strokes, possibly several per device id while Down and Up events are out of
        /// order. MaxCapability is only the starting capacity, so more entries just grow the list.
        /// Reads and writes lock the list itself because the stylus thread and the touch dispatcher
        /// both use it.
        /// </summary>
        private readonly List<StrokeInfo> _strokeInfos = new List<StrokeInfo>(MaxCapability);

        private bool _isStart = false;

        /// <summary>
        /// Set by Init before Render is assigned so the debug check in the Render setter lets the
        /// assignment through.
        /// </summary>
        private bool _initializing;

        /// <summary>
        /// Backing delegate for StrokesCollected; it is swapped atomically by the accessors and
        /// read once per raise in OnStrokesCollected.
        /// </summary>
        private EventHandler? _strokesCollected;

        private InkCanvas? _inkCanvas;

        /// <summary>
        /// Extra thickness multiplier applied inside UpdateInkBoardSettingsInternal, so a new value
        /// changes nothing until the next settings update.
        /// </summary>
        private double _inkThicknessScaleForNormalize = 1.0;

        /// <summary>
        /// Assigned only through IInkDryCanvas.InkSynchronizer. CollectStrokes dereferences it
        /// without a check, so it must be set before the first stroke ends.
        /// </summary>
        private IInkSynchronizer? _inkSynchronizer;

        #region Drawing

        /// <summary>
        /// Rebuilt on every settings update. Each StrokeInfo captures the instance current at its
        /// creation, so strokes already in progress keep their old look.
        /// </summary>
        private DrawingAttributes? _drawingAttributes;

        #endregion

        #region Setting

        private InkBoardSettings? _inkBoardSettings;

        #endregion

        /// <summary>
        /// 构造器
        /// </summary>
        /// <param name="inkCanvas"></param>
        public DynamicRenderer(InkCanvas inkCanvas)
        {
            InkCanvas = inkCanvas;

            // On a new instance the field is still null, so this always installs black ink of
            // thickness 3, then multiplied by the InkScale of that settings object and by the
            // normalize scale, which is 1.0 at this point.
            if (_inkBoardSettings == null)
            {
                InkBoardSettings inkBoardSettings = new InkBoardSettings
                {
                    InkColor = DefaultSolidColorBrush.Color,
                    InkThickness = 3,
                };
                UpdateInkBoardSettingsInternal(inkBoardSettings);
            }

            // The debug flag is read once here; later changes to DebuggingProperties.IsDebug do
            // not affect _isDebugging or the logger.
            _isDebugging = DebuggingProperties.IsDebug;
            if (_isDebugging)
            {
                _debugLogger = new DebugDynamicRendererLogger();
            }
        }

        #region Property

        #region 属性

        /// <summary>
        /// 启动好准备作画
        /// </summary>
        public bool IsStarted
        {
            get => _isStart;
            private set => _isStart = value;
        }

        /// <summary>
        /// Alias for IsStarted, which only Init sets.
        /// </summary>
        private bool IsInitialized => IsStarted;

        /// <summary>
        /// 产生笔划的处理对象
        /// </summary>
        protected InkRenderer Render
        {
            set
            {
                // Only when the debug switch is on is an assignment outside Init rejected; in
                // other builds any caller may replace the renderer at any time.
                if (!this._initializing && DebuggingProperties.IsDebug)
                {
                    throw new InvalidOperationException("禁止在初始化调用之前赋值，请在 OnInit 方法里面赋值。仅调试下输出，请找小明");
                }
                _inkRenderer = value;
            }
            // Null until Init runs, so any packet that reaches OnDown, OnMove or OnUp before Init
            // fails with a NullReferenceException.
            get => _inkRenderer!;
        }

        /// <summary>
        /// 存储笔划思路的东西
        /// </summary>
        private InkRenderer? _inkRenderer;

        /// <summary>
        /// 是否允许鼠标输入
        /// </summary>
        public bool AllowsMouseInput
        {
            get => _allowsMouseInput;
            set => _allowsMouseInput = value;
        }

        /// <summary>
        /// Strokes集合采样完成事件
        /// </summary>
        internal event EventHandler? StrokesCollected
        {
            add
            {
                // Lock-free subscribe: read the current delegate, build the combined one, and
                // store it only if the field still holds what was read. If another thread changed
                // it in between, CompareExchange returns that newer delegate and the loop retries
                // from it, so concurrent subscriptions are not lost.
                EventHandler? handler = _strokesCollected;
                EventHandler? comparand;
                do
                {
                    comparand = handler;
                    EventHandler? combined = (EventHandler?)Delegate.Combine(comparand, value);
                    handler = Interlocked.CompareExchange(ref _strokesCollected, combined, comparand);
                } while (handler != comparand);
            }
            remove
            {
                // Same retry loop as add, but with Delegate.Remove. Removing a handler that was
                // never added leaves the delegate unchanged.
                EventHandler? handler = _strokesCollected;
                EventHandler? comparand;
                do
                {
                    comparand = handler;
                    EventHandler? remaining = (EventHandler?)Delegate.Remove(comparand, value);
                    handler = Interlocked.CompareExchange(ref _strokesCollected, remaining, comparand);
                } while (handler != comparand);
            }
        }

        /// <summary>
        /// Supplies the touch and mouse container visuals and the dispatcher helpers. Most members
        /// dereference it with !, so it must be non-null before input or Rest.
        /// </summary>
        public InkCanvas? InkCanvas
        {
            get => _inkCanvas;
            set => _inkCanvas = value;
        }

        #endregion

        #endregion

        #region public

        #region 启动

        /// <summary>
        /// 开始处理
        /// </summary>
        public virtual void Start()
        {
            /* 因为自定义组件接口中存在对于方法的调用，
             * 例如 Begin 调用会调用到 <see cref="OnInit"/> 方法；
             * 因此将真实的调用 <see cref="Start"/> 方法放到 <see cref="Init"/> 方法中 */
        }

        /// <summary>
        /// 停止自定义组件的作画，清空所有数据
        /// </summary>
        public virtual void Stop()
        {
            // Stop only clears the recorded strokes and the drawn visuals through Rest; IsStarted
            // and Render are left as they are.
            Rest();
        }

        /// <summary>
        /// The order matters: _initializing is raised first so the Render setter accepts the value,
        /// the default renderer is created before OnInit so an override can inspect or replace it,
        /// and IsStarted becomes true only after OnInit returns.
        /// </summary>
        public void Init()
        {
            _initializing = true;
            Render = CreateInkRenderer();

            OnInit();
            IsStarted = true;
        }

        /// <summary>
        /// 清空所有的数据
        /// </summary>
        public void Rest()
        {
            // The list is cleared under its lock because the stylus thread may be looking up
            // strokes at the same moment.
            lock (_strokeInfos)
            {
                _strokeInfos.Clear();
            }
            // Dropping the mouse stroke means the next MouseMove and MouseUp find nothing and are
            // ignored until a new MouseDown.
            MouseStrokeInfo = null;

            // Each container's children are cleared through the canvas helper for that container's
            // dispatcher rather than directly from the calling thread.
            this.InkCanvas!.RunInTouchDispatcher(visual => visual.Children.Clear());
            this.InkCanvas!.RunInMouseDispatcher(visual => visual.Children.Clear());
        }

        /// <inheritdoc cref="InkBoardSettings"/>
        [Obsolete("此方法每次都会返回默认的 InkBoardSettings 对象，而非拷贝，实现有误，别用")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public InkBoardSettings CopyInkBoardSettings()
        {
            // Throws until Init has set IsStarted.
            if (!IsStarted)
            {
                throw new InvalidOperationException("在启动完成之前禁止修改设置，请调用 Start 方法启动");
            }
            InkBoardSettings inkBoardSettings = new InkBoardSettings();

            inkBoardSettings.SetBoardSettingsFrom(inkBoardSettings);
            return inkBoardSettings;
        }

        #endregion

        protected InkBoardSettings? InkBoardSettings => _inkBoardSettings;

        /// <summary>
        /// Virtual entry point for new settings; the base forwards to the internal update, which
        /// rebuilds the drawing attributes and brush used by strokes that start afterwards.
        /// </summary>
        public virtual void UpdateInkBoardSettings(InkBoardSettings inkBoardSettings)
        {
            UpdateInkBoardSettingsInternal(inkBoardSettings);
        }

        #region watch>> 逻辑

        /// <summary>
        /// 当触摸生命开始
        /// </summary>
        /// <param name="stylusDeviceId">触摸设备 Id</param>
        /// <param name="timestamp">时间戳</param>
        /// <param name="stylusPointCollection">一组点的集合</param>
        public void Down(int stylusDeviceId, int timestamp, StylusPointCollection stylusPointCollection)
        {
            // Mouse ids go to the single MouseStrokeInfo path and never enter _strokeInfos.
            if (IsMouse(stylusDeviceId))
            {
                // 统一鼠标的 Id
                MouseDown(timestamp, stylusPointCollection);
                return;
            }

            if (_isDebugging)
            {
                Trace("------------ Down 数据开始，可以搜索 Down 再次跳转下一组的开始 ------------");
                Trace("down:" + stylusDeviceId + "--" + timestamp);
                _debugLogger?.LogDown(stylusDeviceId, stylusPointCollection);
            }

            // With isDown set, GetStrokeInfo returns only an entry of this id whose last point
            // lies near the new first point, or null. It also flags IsDoubleDown on matching
            // entries it passes.
            StrokeInfo? strokeInfo = GetStrokeInfo(
                stylusDeviceId,
                stylusPointCollection,
                isDown: true);

            // A hit is an earlier stroke on the same device close to where this Down lands.
            if (strokeInfo != null)
            {
                // 为同个点相关的，坐标值比较近，则是上一次没有上来的笔划
                if (strokeInfo.SeenUp)
                {
                    // 抬起了就不再渲染
                    // 吸附到线程中了，则免得进行渲染
                    RemoveStrokeInfo(strokeInfo);
                    // The nearby entry is a placeholder left by an Up that arrived before its
                    // Down. The late Down is dropped together with it, so nothing is drawn for
                    // this contact.
                    return;
                }
                else
                {
                    // Clone then Clear keeps the point description but no points, so the old
                    // stroke's final render adds nothing and only finishes and collects it.
                    StylusPointCollection noDescriptionStylusPointCollection
                        = stylusPointCollection.Clone();
                    noDescriptionStylusPointCollection.Clear();

                    // 为退出上个笔划，并开始新的笔划
                    RaiseUp(stylusDeviceId, timestamp,
                        noDescriptionStylusPointCollection,
                        strokeInfo);

                    // The replacement stroke is flagged IsDoubleDown so that its own Up later
                    // renders an empty collection too.
                    strokeInfo = CreateAndAddStrokeInfo(stylusDeviceId, timestamp);
                    strokeInfo.HasDown = true;
                    strokeInfo.IsDoubleDown = true;

                    // The last point of this packet becomes the reference for the distance checks
                    // of later Move and Up packets.
                    strokeInfo.UpdateLastRawPoint(stylusPointCollection);
                }
            }
            else
            {
                strokeInfo = CreateAndAddStrokeInfo(stylusDeviceId, timestamp);
                strokeInfo.HasDown = true;

                strokeInfo.UpdateLastRawPoint(stylusPointCollection);
            }

            // The packet is wrapped with its stroke and timestamp so the posted lambda needs no
            // access to shared state.
            var collectionInfo = new StylusPointCollectionInfo(
                strokeInfo,
                stylusPointCollection,
                timestamp);

            // Posted to the dispatcher owning the stroke's container. Down, Move and Up for one
            // stroke are all posted at Send priority, so they run on that dispatcher in the order
            // they were queued.
            Run(strokeInfo, () =>
            {
                OnDown(collectionInfo);
            });
        }

        public void Move(int stylusDeviceId, int timestamp, StylusPointCollection stylusPointCollection)
        {
            if (IsMouse(stylusDeviceId))
            {
                MouseMove(timestamp, stylusPointCollection);
                return;
            }

            if (_isDebugging)
            {
                _debugLogger?.LogMove(stylusDeviceId, stylusPointCollection);
            }

            // With isMove set, a lone entry in the list is taken whatever its distance, and a
            // single far entry may be returned as a fallback; see GetStrokeInfo.
            StrokeInfo? strokeInfo = GetStrokeInfo(
                stylusDeviceId,
                stylusPointCollection,
                isMove: true);

            // A Move with no matching Down is dropped without drawing anything.
            if (strokeInfo == null)
            {
                return;
            }

            // Only packets newer than the stroke's last timestamp are drawn, using the wrap-aware
            // rule in IsTimestampAfter. This rejects stale or reordered packets and any Move after
            // the stroke's Up.
            if (strokeInfo.IsTimestampAfter(timestamp))
            {
                // The last point is updated before posting so the next lookup on this thread
                // already sees it.
                strokeInfo.UpdateLastRawPoint(stylusPointCollection);

                // MoveCount is only incremented here; no code shown reads it.
                strokeInfo.MoveCount++;

                var collectionInfo = new StylusPointCollectionInfo(
                    strokeInfo,
                    stylusPointCollection,
                    timestamp);

                Run(strokeInfo, () =>
                {
                    OnMove(collectionInfo);
                });

                // LastTime advances only for accepted packets, so one rejected packet does not
                // move the reference for the next.
                strokeInfo.LastTime = timestamp;
                return;
            }

            // Only a diagnostic trace for a Move that came after the stroke was marked up; nothing
            // is drawn or changed.
            if (strokeInfo.SeenUp)
            {
                if (strokeInfo.HasDown)
                {
                    // 产生了丢失抬起才会进来这里
                    Trace($"丢失抬起 {stylusDeviceId} {nameof(timestamp)} {timestamp} {nameof(strokeInfo.SeenUp)} {strokeInfo.SeenUp}");
                }
            }
        }

        public void Up(int stylusDeviceId, int timestamp, StylusPointCollection stylusPointCollection)
        {
            if (IsMouse(stylusDeviceId))
            {
                MouseUp(timestamp, stylusPointCollection);
                return;
            }

            if (_isDebugging)
            {
                _debugLogger?.LogUp(stylusDeviceId, stylusPointCollection);
            }

            // Without isDown or isMove, only a nearby entry of this id is returned; a far one
            // yields null.
            StrokeInfo? strokeInfo = GetStrokeInfo(
                stylusDeviceId,
                stylusPointCollection);

            if (strokeInfo != null)
            {
                // A second Up for the same entry is ignored, so a stroke is never collected twice
                // through this path.
                if (strokeInfo.SeenUp)
                {
                    return;
                }

                strokeInfo.SeenUp = true;
                strokeInfo.LastTime = timestamp;

                // For a stroke that replaced an unfinished one, the Up's own points are swapped
                // for an empty collection with the same description, so only previously queued
                // points are drawn.
                if (strokeInfo.IsDoubleDown)
                {
                    var noDescriptionStylusPointCollection
                        = stylusPointCollection.Clone();
                    noDescriptionStylusPointCollection.Clear();
                    stylusPointCollection = noDescriptionStylusPointCollection;
                }

                // Finishing goes through RaiseUp, which also collects the stroke and removes it
                // from the list.
                RaiseUp(stylusDeviceId, timestamp, stylusPointCollection, strokeInfo);
            }
            else
            {
                // An Up with no Down on record leaves a placeholder that is already SeenUp and
                // remembers where it lifted. A Down arriving later near that point is then
                // discarded by Down's SeenUp branch. The placeholder is never drawn and stays in
                // the list until that Down, a leave, a down-processed cleanup or Rest removes it.
                if (IsMouse(stylusDeviceId) == false)
                {
                    strokeInfo = CreateAndAddStrokeInfo(stylusDeviceId, timestamp);
                    strokeInfo.SeenUp = true;

                    strokeInfo.UpdateLastRawPoint(stylusPointCollection);
                }
            }
        }

        /// <summary>
        /// Rendering the last points and collecting the stroke are posted as one action, so the
        /// synchronizer receives the stroke only after its final segment has been drawn on the
        /// owning thread. The entry is removed from the list right away on the calling thread, so
        /// later packets with this id no longer match it while the posted work is still pending.
        /// </summary>
        private void RaiseUp(int stylusDeviceId, int timestamp, StylusPointCollection stylusPointCollection, StrokeInfo strokeInfo)
        {
            var collectionInfo = new StylusPointCollectionInfo(
                strokeInfo,
                stylusPointCollection,
                timestamp);

            Run(strokeInfo, () =>
            {
                // A failure in OnUp is swallowed, breaking into an attached debugger, so
                // CollectStrokes still runs and the partially drawn stroke is still handed on.
                try
                {
                    OnUp(collectionInfo);
                }
                catch (Exception)
                {
                    if (Debugger.IsAttached)
                    {
                        Debugger.Break();
                    }
                }

                CollectStrokes(strokeInfo);
            });
            RemoveStrokeInfo(strokeInfo);
        }

        #endregion

        #region 绘制 StylusPointCollection 用于移动笔划的逻辑

        /// <summary>
        /// ConditionalAttribute removes every call to this method, with its argument evaluation,
        /// from builds without DEBUG defined.
        /// </summary>
        [Conditional("DEBUG")]
        private void LogInkDebugMessage(string message)
        {
        }

        #endregion

        #region NoTouch 无触摸，用鼠标笔划的逻辑

        /// <summary>
        /// 存储当前鼠标正在绘制的笔划信息
        /// </summary>
        [CanBeNull]
        private StrokeInfo? MouseStrokeInfo { get; set; }

        /// <summary>
        /// The mouse path calls OnDown, OnMove and OnUp directly on the calling thread with no
        /// dispatcher hop and no timestamp or distance matching.
        /// </summary>
        private void MouseDown(int timestamp, StylusPointCollection stylusPointCollection)
        {
            // A mouse stroke still open from an earlier press is ended with an empty final render.
            // This path does not pass it to CollectStrokes.
            if (MouseStrokeInfo != null)
            {
                // 无论如何，鼠标介入的时候，直接不管之前的笔划
                OnUp(new StylusPointCollectionInfo(
                    MouseStrokeInfo,
                    new StylusPointCollection(),
                    timestamp));
            }

            // Mouse packets are reduced to X, Y and pressure before drawing; see
            // CleanStylusPointDescription.
            stylusPointCollection = CleanStylusPointDescription(stylusPointCollection);

            // Device id 0 is passed to GetContainerVisual, which treats it as mouse, so the stroke
            // draws into the mouse container and uses that container's dispatcher.
            StrokeInfo mouseStrokeInfo = new StrokeInfo(
                stylusDeviceId: MouseId,
                drawingAttributes: _drawingAttributes!,
                fillSolidColorBrush: _fillSolidColorBrush,
                startTime: timestamp,
                inkRenderInfo: new InkRenderInfo(
                    this,
                    GetContainerVisual(0)));

            var collectionInfo = new StylusPointCollectionInfo(
                mouseStrokeInfo,
                stylusPointCollection,
                timestamp);

            OnDown(collectionInfo);
            // The stroke becomes current only after OnDown returns; if OnDown throws, later moves
            // for this press are ignored.
            MouseStrokeInfo = mouseStrokeInfo;
        }

        private void MouseMove(int timestamp, StylusPointCollection stylusPointCollection)
        {
            if (MouseStrokeInfo is {} mouseStrokeInfo)
            {
                // Each packet is cleaned the same way as the Down so every point in the stroke
                // shares one point description.
                stylusPointCollection = CleanStylusPointDescription(stylusPointCollection);

                var collectionInfo = new StylusPointCollectionInfo(
                    mouseStrokeInfo,
                    stylusPointCollection,
                    timestamp);

                OnMove(collectionInfo);
            }
        }

        private void MouseUp(int timestamp, StylusPointCollection stylusPointCollection)
        {
            if (MouseStrokeInfo is {} mouseStrokeInfo)
            {
                stylusPointCollection = CleanStylusPointDescription(stylusPointCollection);

                var collectionInfo = new StylusPointCollectionInfo(
                    mouseStrokeInfo,
                    stylusPointCollection,
                    timestamp);

                OnUp(collectionInfo);

                // Cleared before collecting so a MouseDown that runs from within a
                // StrokesCollected handler starts fresh instead of closing this stroke again.
                MouseStrokeInfo = null;

                CollectStrokes(mouseStrokeInfo);
            }
        }

        /// <summary>
        /// Rebuilds every point from X, Y and PressureFactor only, into a collection with the
        /// default description, which drops any extra properties the device reported. For example,
        /// a packet carrying tilt values comes out with just position and pressure, so the tip
        /// builder can combine points from different packets.
        /// </summary>
        private StylusPointCollection CleanStylusPointDescription(StylusPointCollection stylusPointCollection)
        {
            var pointCollection = new StylusPointCollection(stylusPointCollection.Count);

            foreach (StylusPoint stylusPoint in stylusPointCollection)
            {
                var newPoint = new StylusPoint(stylusPoint.X, stylusPoint.Y, stylusPoint.PressureFactor);
                pointCollection.Add(newPoint);
            }
            return pointCollection;
        }

        #endregion

        #region IInkStrokeTipBuilderBuilder

        IInkSynchronizer? IInkDryCanvas.InkSynchronizer
        {
            // The DynamicRenderer itself stores the synchronizer; CollectStrokes and OnStylusLeave
            // read it from here.
            get => _inkSynchronizer;
            set => _inkSynchronizer = value;
        }

        /// <summary>
        /// Returns a new builder on every call. InitStrokeTipBuilder calls it once per stroke
        /// because a builder keeps that stroke's queued points.
        /// </summary>
        public virtual InkStrokeTipBuilder GetInkStrokeTipBuilder()
        {
            return new HardPenInkStrokeTipBuilder();
        }

        #endregion

        #endregion

        #region 属性

        /// <inheritdoc cref="DrawingAttributes"/>
        protected DrawingAttributes DrawingAttributes
        {
            // Null until the first settings update; the constructor always performs one, so this
            // is set on any constructed instance.
            get => _drawingAttributes!;
            set => _drawingAttributes = value;
        }

        #endregion

        #region private

        #region 存储实际笔划的地方

        /// <summary>
        /// Initial capacity of _strokeInfos, not a limit on how many strokes can be tracked.
        /// </summary>
        private const int MaxCapability = 50;

        #endregion

        /// <summary>
        /// Captures the drawing attributes and brush current at this moment, picks the container
        /// visual for the device, and appends the entry under the list lock.
        /// </summary>
        private StrokeInfo CreateAndAddStrokeInfo(int stylusDeviceId, int timestamp)
        {
            var strokeInfo = new StrokeInfo(
                stylusDeviceId,
                _drawingAttributes!,
                _fillSolidColorBrush,
                timestamp,
                inkRenderInfo: new InkRenderInfo(this, GetContainerVisual(stylusDeviceId)));

            lock (_strokeInfos)
            {
                _strokeInfos.Add(strokeInfo);
            }
            return strokeInfo;
        }

        /// <summary>
        /// Finds the entry a packet belongs to among the strokes of this device. Near means the
        /// packet's first point is within the IsLongDistancePoint limit of the entry's last point.
        /// A near entry is returned at once. Far entries are remembered, and isLongDistancePoint
        /// records that more than one was seen. Down accepts only a near match. Move on the stylus
        /// thread falls back to the single far entry. Every other case returns null.
        /// </summary>
        [CanBeNull]
        private StrokeInfo? GetStrokeInfo(int stylusDeviceId,
            [CanBeNull] StylusPointCollection? stylusPointCollection,
            bool isDown = false,
            bool isMove = false)
        {
            StrokeInfo? sc = null;

            bool isLongDistancePoint = false;

            // The lock covers the whole scan, and returning from inside the loop releases it.
            lock (_strokeInfos)
            for (int i = 0; i < _strokeInfos.Count; i++)
            {
                StrokeInfo? it = _strokeInfos[i];

                if (it != null &&
                    it.StylusDeviceId == stylusDeviceId)
                {
                    // Every matching entry scanned during a Down gets IsDoubleDown, including the
                    // one that is returned.
                    if (isDown)
                    {
                        it.IsDoubleDown = true;
                    }

                    // Without points there is nothing to measure, so the first entry of this id
                    // wins; OnStylusDownProcessed uses this form.
                    if (stylusPointCollection == null)
                    {
                        return it;
                    }

                    // With only one stroke alive, a Move for its id takes it even when the point
                    // jumped far.
                    if (isMove && _strokeInfos.Count == 1)
                    {
                        // 找到是同个 Id 的 Move 就抢着用
                        return it;
                    }

                    // A far entry is kept as the fallback, and a later far match replaces it; the
                    // second far match also marks the result as ambiguous.
                    if (it.IsLongDistancePoint(stylusPointCollection))
                    {
                        if (sc != null)
                        {
                            isLongDistancePoint = true;
                        }

                        sc = it;
                        continue;
                    }
                    else
                    {
                        // 这是这次要的，不能用占着茅坑不拉屎的老数据
                        return it;
                    }
                }
            }

            // A Down never reuses a far entry, so the caller creates a fresh stroke.
            if (isDown)
            {
                // 只有 Down 哪怕时间上溯很久都无所谓，必然会用新的
                // 所以这里也设置为是新的
                return null;
            }

            // The Move fallback is allowed only on the thread named "Stylus Input"; calls from any
            // other thread return null after at most building a debug message.
            if (string.Equals(Thread.CurrentThread.Name, "Stylus Input",
                StringComparison.Ordinal) == false)
            {
                // 反馈信息只用于调试，所以可能存在 Release 版本不命中某些分支
                // 因此使用此语句特判，免得报无用的未使用分支
                if (_isDebugging)
                {
                    string message = $"非触摸线程进来的，没命中到点 Id={stylusDeviceId}";
                    if (sc == null)
                    {
                        message += " 无 Down 点";
                    }
                    else
                    {
                        message += $" 距离判断不通过 Last=({sc.LastRawPoint.X:0.00},{sc.LastRawPoint.Y:0.00})";
                    }
                }

                return null;
            }

            if (isMove)
            {
                if (sc == null)
                {
                    if (_isDebugging)
                    {
                        Trace($"触摸线程 Move 过程没命中到点 Id={stylusDeviceId} 无 Down 点");
                    }
                    return null;
                }

                // Exactly one far entry for this id: it is taken as the continuation of an earlier
                // contact. With two or more far entries the result is ambiguous and null is
                // returned.
                if (isLongDistancePoint == false)
                {
                    // 可能收到 Up 事件了，得在 move 扭一下
                    // 不管是否抬起，都不需要有问题。如果是此时在划取，刚好 Move 规范不对，或者收到了啥顺序不合理的事件
                    // 那也能扭一把。可以出现的情况是普通输入进来已经丢失了，而这轮 move 能把被丢失的笔划扭到另一个硬件里面
                    if (_isDebugging)
                    {
                        Trace($"未通过距离命中到 Move 点，强行补上 Id={stylusDeviceId}");
                    }

                    return sc;
                }
            }

            // Reached for a Move with ambiguous far matches and for an Up without a near match.
            return null;
        }

        private void RemoveStrokeInfo(StrokeInfo strokeInfo)
        {
            // Tolerates null so callers can pass a lookup result directly.
            if (strokeInfo == null)
            {
                return;
            }

            lock (_strokeInfos)
            {
                _strokeInfos.Remove(strokeInfo);
            }
        }

        /// <summary>
        /// 将笔划数据发送给同步组件，让它异步处理
        /// </summary>
        /// <param name="strokeInfo"></param>
        private void CollectStrokes(StrokeInfo strokeInfo)
        {
            // The synchronizer gets the stroke first and the event is raised after, on the same
            // thread; for touch strokes that is the stroke's dispatcher, because RaiseUp calls
            // this inside Run.
            _inkSynchronizer!.AddRawStroke(strokeInfo);
            OnStrokesCollected();
        }

        #endregion

        /// <summary>
        /// Only stores the factor; call UpdateInkBoardSettings afterwards to apply it to new
        /// strokes.
        /// </summary>
        public void UpdateInkThicknessScaleForNormalize(double scale)
        {
            _inkThicknessScaleForNormalize = scale;
        }

        #region 更新数据

        private void UpdateInkBoardSettingsInternal(InkBoardSettings inkBoardSettings)
        {
            // The stored settings object is created once and then updated in place from each new
            // one.
            if (_inkBoardSettings == null)
            {
                _inkBoardSettings = new InkBoardSettings();
            }
            _inkBoardSettings.UpdateBoardSettings(inkBoardSettings);

            // Thickness is computed from the incoming object, not from the stored one. Example:
            // InkThickness 3, InkScale 2 and normalize scale 1.5 give 3 × 2 = 6, then 6 × 1.5 = 9
            // for both Width and Height of the drawing attributes.
            _inkBoardSettings.InkThickness = inkBoardSettings.InkThickness * inkBoardSettings.InkScale;
            _inkBoardSettings.InkThickness *= _inkThicknessScaleForNormalize;

            _drawingAttributes = UpdateDrawingAttributes(_inkBoardSettings);
            // The brush color comes from the incoming settings object, not from the merged copy.
            _fillSolidColorBrush = UpdateInkColor(inkBoardSettings);
        }

        protected virtual DrawingAttributes UpdateDrawingAttributes(InkBoardSettings inkBoardSettings)
        {
            // An ellipse tip with equal width and height gives a round pen, and pressure is not
            // ignored, so pressure can change the drawn width; no curve fitting is applied.
            return new DrawingAttributes
            {
                FitToCurve = false,
                IgnorePressure = false,
                
                StylusTip = StylusTip.Ellipse,

                Color = inkBoardSettings.InkColor,
                Width = inkBoardSettings.InkThickness,
                Height = inkBoardSettings.InkThickness,
            };
        }

        protected virtual SolidColorBrush UpdateInkColor(InkBoardSettings inkBoardSettings)
        {
            var solidColorBrush = new SolidColorBrush(inkBoardSettings.InkColor);
            // A frozen brush can be read from any thread, which is needed because strokes are
            // drawn on the touch dispatcher as well as the mouse one.
            solidColorBrush.Freeze();
            return solidColorBrush;
        }

        #endregion

        #region 测试代码：直接通过 Stroke 变换

        /// <summary>
        /// Draws one packet as a complete WPF Stroke with the current drawing attributes into a new
        /// DrawingVisual appended to the container, bypassing the tip builder.
        /// </summary>
        private void UseStrokeToDraw(StylusPointCollectionInfo stylusPointCollectionInfo, ContainerVisual visual)
        {
            var stroke = new Stroke(stylusPointCollectionInfo.StylusPlugInCollection, this._drawingAttributes!);

            var drawingVisual = new DrawingVisual();
            DrawingContext? ctx = drawingVisual.RenderOpen();
            using (ctx)
            {
                stroke.Draw(ctx);
            }

            visual.Children.Add(drawingVisual);
        }

        #endregion

        #region public override

        /// <summary>
        /// Called by Init while _initializing is true, so an override may assign Render; IsStarted
        /// is still false at this point.
        /// </summary>
        protected virtual void OnInit()
        {
        }

        protected override void OnStylusDown(RawStylusInput rawStylusInput)
        {
            try
            {
                // Only device id 0 is filtered when mouse input is off; id -1 always passes.
                if (rawStylusInput.StylusDeviceId == 0 && AllowsMouseInput == false)
                {
                    return;
                }

                Down(
                    rawStylusInput.StylusDeviceId,
                    rawStylusInput.Timestamp,
                    rawStylusInput.GetStylusPoints());

                // The device id becomes the callback data, which comes back as an int to
                // OnStylusDownProcessed once the target element is known.
                rawStylusInput.NotifyWhenProcessed(rawStylusInput.StylusDeviceId);
                base.OnStylusDown(rawStylusInput);
            }
            catch (Exception e)
            {
                // Exceptions are not rethrown on the stylus thread; they are re-raised on the
                // application's dispatcher as DynamicRendererUnhandledException.
                ThrowDynamicRendererUnhandledException("OnStylusDown", e);
            }
        }

        protected override void OnStylusMove(RawStylusInput rawStylusInput)
        {
            try
            {
                if (rawStylusInput.StylusDeviceId == 0 && AllowsMouseInput == false)
                {
                    return;
                }

                // Move requests no processed notification, unlike Down and Up.
                Move(rawStylusInput.StylusDeviceId, rawStylusInput.Timestamp
                    , rawStylusInput.GetStylusPoints());
                base.OnStylusMove(rawStylusInput);
            }
            catch (Exception e)
            {
                ThrowDynamicRendererUnhandledException("OnStylusMove", e);
            }
        }

        protected override void OnStylusUp(RawStylusInput rawStylusInput)
        {
            try
            {
                if (rawStylusInput.StylusDeviceId == 0 && AllowsMouseInput == false)
                {
                    return;
                }

                Up(rawStylusInput.StylusDeviceId, rawStylusInput.Timestamp,
                    rawStylusInput.GetStylusPoints());

                // The same device-id callback data is passed for Up; OnStylusUpProcessed only
                // hands it to the base class.
                rawStylusInput.NotifyWhenProcessed(rawStylusInput.StylusDeviceId);
                base.OnStylusUp(rawStylusInput);
            }
            catch (Exception e)
            {
                ThrowDynamicRendererUnhandledException("OnStylusUp", e);
            }
        }

        #region Invoke

        #region OnDown

        protected virtual void OnDown(StylusPointCollectionInfo stylusPointCollectionInfo)
        {
            // Builds the stroke's tip builder and tip visual, then draws the first packet.
            Render.InitStrokeTipBuilder(stylusPointCollectionInfo);
        }

        #endregion

        #region OnMove

        protected virtual void OnMove(StylusPointCollectionInfo stylusPointCollectionInfo)
        {
            // Draws the packet's points; segments are released as soon as the tip builder has
            // enough points.
            Render.RenderPackets(stylusPointCollectionInfo);
        }

        #endregion

        #region OnUp

        protected virtual void OnUp(StylusPointCollectionInfo stylusPointCollectionInfo)
        {
            // Uses the same path as Move. Points still queued in the tip builder stay on screen as
            // the tip visual rather than being turned into a final segment here.
            Render.RenderPackets(stylusPointCollectionInfo);
        }

        #endregion

        #region 其它方法

        /// <summary>
        /// 获取对应的触摸设备为容器的 Visual
        /// </summary>
        /// <param name="stylusDeviceId"></param>
        /// <returns></returns>
        protected virtual ContainerVisual GetContainerVisual(int stylusDeviceId)
        {
            /* ============= 实现注意 =============
             * 使用 public 的 InkCanvas 获取 Visual ，而不是调用内部的 Visual
             * 设计原因要解耦两个地方，两个地方此处只需要获取一个 ContainerVisual
             * 为了解耦，内部实现尽量减少使用 internal InkCanvas 内部的成员
             * 获取两个前台或后台触摸、鼠标或无鼠标触摸的 Visual ，尽量减少直接操作 InkCanvas
             */

            // 主要用于隔离 UI 和触摸的线程用
            if (IsMouse(stylusDeviceId))
            {
                // Mouse strokes always use the mouse container; there is no null check here.
                return this.InkCanvas!.InkFromMouseContainerVisual!;
            }
            else
            {
                ContainerVisual? inkFromTouchContainerVisual = this.InkCanvas!.InkFromTouchContainerVisual;

                // The touch container can still be null while the touch dispatcher is starting up.
                if (inkFromTouchContainerVisual == null)
                {
                    using var debugManualEvent
                        = new ManualResetEventSlim();

                    // An empty action is posted to the touch dispatcher and the event set from it,
                    // so the wait below ends once that dispatcher is processing work.
                    this.InkCanvas!.RunInTouchDispatcher(() =>
                    {
                        debugManualEvent.Set();
                    });

                    // Blocks the caller, normally the stylus thread, for at most 10 seconds. The
                    // property is then read again, and whatever it holds, possibly still null, is
                    // returned.
                    debugManualEvent.Wait(TimeSpan.FromSeconds(10));
                    inkFromTouchContainerVisual = this.InkCanvas!.InkFromTouchContainerVisual;
                }

                return inkFromTouchContainerVisual!;
            }
        }

        /// <summary>
        /// Default renderer; Init calls this once, and an override can return an InkRenderer
        /// subclass to take over packet rendering.
        /// </summary>
        protected virtual InkRenderer CreateInkRenderer()
        {
            return new InkRenderer();
        }

        #endregion

        #endregion

        protected override void OnStylusDownProcessed(object callbackData, bool targetVerified)
        {
            try
            {
                // The Down did not land on this element, so the stroke it started is discarded.
                // Mouse ids are skipped because the mouse path keeps no list entry.
                if (targetVerified == false && callbackData is int stylusDeviceId)
                {
                    if (IsMouse(stylusDeviceId))
                    {
                        // 鼠标不能使用命中队列，因为没有触摸顺序错乱的问题
                        return;
                    }

                    // Runs on the touch dispatcher, which owns the container visual. The first
                    // entry of this id is removed and its drawn visuals are taken off the
                    // container.
                    this.InkCanvas!.RunInTouchDispatcher(() =>
                    {
                        StrokeInfo? strokeInfo = GetStrokeInfo(stylusDeviceId, null);
                        if (strokeInfo != null)
                        {
                            RemoveStrokeInfo(strokeInfo);
                            var drawingVisuals = InkRenderVisual.GetInkRenderDryingDrawVisual(strokeInfo.InkRenderInfo);
                            foreach (DrawingVisual drawingVisual in drawingVisuals)
                            {
                                strokeInfo.InkRenderInfo.ContainerVisual.Children.Remove(drawingVisual);
                            }
                        }
                    });
                }

                base.OnStylusDownProcessed(callbackData, targetVerified);
            }
            catch (Exception e)
            {
                ThrowDynamicRendererUnhandledException("OnStylusDownProcessed", e);
            }
        }

        /// <summary>
        /// Only forwards to the base class; nothing is done for processed Move packets.
        /// </summary>
        protected override void OnStylusMoveProcessed(object callbackData, bool targetVerified)
        {
            base.OnStylusMoveProcessed(callbackData, targetVerified);
        }

        /// <summary>
        /// Only forwards to the base class; processed Up notifications need no cleanup here.
        /// </summary>
        protected override void OnStylusUpProcessed(object callbackData, bool targetVerified)
        {
            base.OnStylusUpProcessed(callbackData, targetVerified);
        }

        /// <summary>
        /// 笔离开的情况
        /// </summary>
        /// <param name="rawStylusInput"></param>
        /// <param name="confirmed"></param>
        protected override void OnStylusLeave(RawStylusInput rawStylusInput, bool confirmed)
        {
            try
            {
                // Count is read without the lock as a quick check; the snapshot below takes the
                // lock.
                if (_strokeInfos.Count > 0)
                {
                    var log = new StringBuilder();
                    {
                        List<StrokeInfo>? strokeInfos = null;
                        try
                        {
                            // Snapshot and clear in one locked step, so packets arriving meanwhile
                            // cannot match a stroke that is being finalized.
                            lock (_strokeInfos)
                            {
                                strokeInfos = _strokeInfos.ToList();
                                _strokeInfos.Clear();
                            }
                        }
                        catch (InvalidOperationException)
                        {
                            // An InvalidOperationException while copying the list abandons the
                            // leave handling entirely, including the base call.
                            return;
                        }

                        static void WriteException(string str, StringBuilder stringBuilder)
                        {
                            stringBuilder.Append($"OnStylusLeave {str}\r\n");
                        }

                        // Each stroke still in progress is finished here instead of by an Up.
                        foreach (StrokeInfo strokeInfo in strokeInfos)
                        {
                            if (strokeInfo == null)
                            {
                                if (DebuggingProperties.IsDebug)
                                {
                                    throw new ArgumentException("strokeInfo 为空请将小明叫过来");
                                }
                                
                                continue;
                            }

                            // Marks the stroke as ended by losing capture rather than by a normal
                            // Up.
                            strokeInfo.LostCapture = true;

                            InkRenderInfo? inkRender = strokeInfo.InkRenderInfo;
                            if (inkRender == null)
                            {
                                WriteException($"inkRender 为空", log);
                            }
                            else
                            {
                                // A stroke that already released at least one segment goes to the
                                // synchronizer. A stroke with only its tip drawn is instead
                                // wrapped with its container as a drying visual on the canvas.
                                if (inkRender.StrokeVisualList.Count > 0)
                                {
                                    #region 命中的触摸笔划信息

                                    IInkSynchronizer? inkSynchronizer = this._inkSynchronizer;
                                    if (inkSynchronizer == null)
                                    {
                                        WriteException($"{nameof(_inkSynchronizer)} 为空", log);
                                    }
                                    else
                                    {
                                        inkSynchronizer.AddRawStroke(strokeInfo);
                                    }

                                    #endregion
                                }
                                else
                                {
                                    #region 没有命中的鼠标笔划

                                    {
                                        var drawingVisual = new DryingDrawingVisual(inkRender.ContainerVisual,
                                            InkRenderVisual.GetInkRenderDryingDrawVisual(inkRender));

                                        InkCanvas? inkCanvas = this.InkCanvas;
                                        if (inkCanvas == null)
                                        {
                                            WriteException($"{nameof(inkCanvas)} 为空", log);
                                        }
                                        else
                                        {
                                            inkCanvas.AddDryingDrawingVisualList(drawingVisual);
                                        }
                                    }

                                    #endregion
                                }
                            }
                        }
                        // StrokesCollected is raised once for the whole batch, on the touch
                        // dispatcher.
                        this.InkCanvas?.RunInTouchDispatcher(OnStrokesCollected);
                    }

                    // Problems found while finishing are logged together as one error; in debug
                    // mode they are also thrown, which ends up in the outer catch.
                    if (log.Length > 0)
                    {
                        InkTracer.LogTracer.Error(log.ToString());
                        if (DebuggingProperties.IsDebug)
                        {
                            throw new ArgumentNullException(log.ToString());
                        }
                    }
                }
                base.OnStylusLeave(rawStylusInput, confirmed);
            }
            catch (Exception e)
            {
                ThrowDynamicRendererUnhandledException("OnStylusLeave", e);
            }
        }

        /// <summary>
        /// 笔划采样完成处理函数
        /// </summary>
        protected void OnStrokesCollected()
        {
            // Raised with the renderer as sender and empty args, on whichever thread calls it.
            _strokesCollected?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 跟踪
        /// </summary>
        /// <param name="str"></param>
        [Conditional("DEBUG")]
        private void Trace(string str)
        {
        }

        #endregion

        #region utils

        /// <summary>
        /// Both -1 and 0 count as mouse. Example: id 0 goes to MouseDown and to the mouse
        /// container, while a touch id such as 3 goes through the stroke list.
        /// </summary>
        private static bool IsMouse(int id) => id == MouseId || id == 0;

        /// <summary>
        /// 在笔划所在的分配器中执行
        /// </summary>
        /// <param name="strokeInfo"></param>
        /// <param name="action"></param>
        private void Run(StrokeInfo strokeInfo, Action action)
        {
            // Posts the action at Send priority to the dispatcher of the stroke's container visual
            // and returns without waiting. An exception from the action is swallowed, breaking
            // into an attached debugger, so one bad packet does not disturb the dispatcher.
            strokeInfo.InkRenderInfo.Dispatcher!.InvokeAsync(() =>
            {
                try
                {
                    action();
                }
                catch (Exception)
                {
                    if (Debugger.IsAttached)
                    {
                        Debugger.Break();
                    }
                }
            }, DispatcherPriority.Send);
        }

        /// <summary>
        /// 在主线程抛出未处理的异常
        /// </summary>
        /// <param name="message"></param>
        /// <param name="exception"></param>
        private static void ThrowDynamicRendererUnhandledException(string message, Exception exception)
        {
            // The exception is thrown inside a posted action, so it surfaces on the application's
            // UI thread. If Application.Current is null it is silently dropped.
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                throw new DynamicRendererUnhandledException(message, exception);
            }));
        }

        #endregion

        #region 调试代码：输出日志的

        /// <summary>
        /// 调试用的 DynamicRenderer 输出器
        /// </summary>
        private class DebugDynamicRendererLogger
        {
            /// <summary>
            /// Queue drained by WriteLog; no code shown assigns it, so the ?. and ! accesses depend
            /// on that.
            /// </summary>
            private readonly AsyncQueue<string>? _logQueue;

            /// <summary>
            /// 构造器
            /// </summary>
            public DebugDynamicRendererLogger()
            {
            }

            /// <summary>
            /// 输出 Down 日志
            /// </summary>
            /// <param name="stylusDeviceId"></param>
            /// <param name="stylusPointCollection"></param>
            [Conditional("DEBUG")]
            public void LogDown(int stylusDeviceId, StylusPointCollection stylusPointCollection)
            {
            }

            /// <summary>
            /// 输出 Move 日志
            /// </summary>
            /// <param name="stylusDeviceId"></param>
            /// <param name="stylusPointCollection"></param>
            [Conditional("DEBUG")]
            public void LogMove(int stylusDeviceId, StylusPointCollection stylusPointCollection)
            {
            }

            /// <summary>
            /// 输出 Up 日志
            /// </summary>
            /// <param name="stylusDeviceId"></param>
            /// <param name="stylusPointCollection"></param>
            [Conditional("DEBUG")]
            public void LogUp(int stylusDeviceId, StylusPointCollection stylusPointCollection)
            {
            }

            /// <summary>
            /// 输出 Warning 日志
            /// </summary>
            /// <param name="message"></param>
            [Conditional("DEBUG")]
            public void LogWarning(string message)
            {
            }

            [Conditional("DEBUG")]
            private void LogMessage(string message)
            {
                // Prefixes each line with the thread name and managed id, since packets arrive on
                // the stylus thread and on the dispatchers.
                _logQueue?.Enqueue(GetThreadMessage() + message);
            }

            private string GetThreadMessage() => $"[{Thread.CurrentThread.Name}({Thread.CurrentThread.ManagedThreadId})]";

            /// <summary>
            /// Formats only the first point of a packet to two decimals, or (NaN,NaN) for an empty
            /// packet.
            /// </summary>
            private string ToPointMessage(StylusPointCollection stylusPointCollection)
            {
                if (stylusPointCollection.Count > 0)
                {
                    StylusPoint fps = stylusPointCollection[0];
                    return $"({fps.X:#.##},{fps.Y:#.##})";
                }
                else
                {
                    return $"(NaN,NaN)";
                }
            }

            /// <summary>
            /// Writes a header with the process id to Paint.Ink.log on the desktop, then appends
            /// queued lines one by one, flushing after each so the file stays current.
            /// </summary>
            private async Task WriteLog()
            {
                string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
                    , $"Paint.Ink.log");

                using var stream = new FileStream(file, FileMode.OpenOrCreate,
                    FileAccess.ReadWrite, FileShare.Read);
                using var writer = new StreamWriter(stream, Encoding.UTF8, bufferSize: 1024, leaveOpen: true);

                await writer.WriteLineAsync("================");
                await writer.WriteLineAsync($"PID: {GetProcessId()}");
                await writer.WriteLineAsync("================");
                await writer.FlushAsync();
                
                while (true)
                {
                    string content = await _logQueue!.DequeueAsync();
                    await writer.WriteLineAsync(content);
                    await writer.FlushAsync();
                    // The loop ends when a dequeued line equals the separator line also used in
                    // the header.
                    if (content == "================")
                    {
                        break;
                    }
                }
            }

            private static int GetProcessId()
            {
                using Process thisProcess = Process.GetCurrentProcess();
                return thisProcess.Id;
            }
        }

        #endregion

        #region 内部抽象 设计：画图逻辑

        /// <summary>
        /// 笔划信息
        /// </summary>
        public class InkRenderInfo
        {
            /// <summary>
            /// Per-stroke drawing state: the container the stroke draws into, the StrokeVisualList
            /// of released segments, and that container's dispatcher, which Run posts to.
            /// </summary>
            private readonly ContainerVisual _containerVisual;
            private readonly StrokeVisualList _strokeVisualList = new StrokeVisualList();
            private readonly IInkStrokeTipBuilderBuilder _inkStrokeTipBuilderBuilder;

            private Dispatcher? _dispatcher;

            /// <summary>
            /// Set by InkRenderer.InitStrokeTipBuilder on the stroke's Down; rendering a packet
            /// before that fails on the ! dereference.
            /// </summary>
            private InkStrokeTipBuilder? _inkStrokeTipBuilder;

            /// <summary>
            /// 构造器
            /// </summary>
            /// <param name="inkStrokeTipBuilderBuilder"></param>
            /// <param name="containerVisual"></param>
            public InkRenderInfo(
                [NotNull] IInkStrokeTipBuilderBuilder inkStrokeTipBuilderBuilder,
                [NotNull] ContainerVisual containerVisual)
            {
                _inkStrokeTipBuilderBuilder = inkStrokeTipBuilderBuilder ??
                                              throw new ArgumentNullException(nameof(inkStrokeTipBuilderBuilder));
                _containerVisual = containerVisual ?? throw new ArgumentNullException(nameof(containerVisual));

                // The dispatcher is the one owning the container visual, so all drawing for this
                // stroke runs on that visual's thread.
                this.Dispatcher = containerVisual.Dispatcher;
            }

            /// <summary>
            /// 笔划画到的可视对象的容器
            /// </summary>
            [NotNull]
            public ContainerVisual ContainerVisual => _containerVisual;

            /// <summary>
            /// 实际笔划堆加而成的东西
            /// </summary>
            [NotNull]
            public StrokeVisualList StrokeVisualList => _strokeVisualList;

            /// <inheritdoc cref="IInkStrokeTipBuilder"/>
            [CanBeNull]
            public InkStrokeTipBuilder? StrokeTipBuilder
            {
                get => _inkStrokeTipBuilder;
                set => _inkStrokeTipBuilder = value;
            }

            /// <inheritdoc cref="IInkStrokeTipBuilderBuilder"/>
            [NotNull]
            public IInkStrokeTipBuilderBuilder InkStrokeTipBuilderBuilder
            {
                get => _inkStrokeTipBuilderBuilder;
            }

            /// <summary>
            /// 分配器
            /// </summary>
            [NotNull]
            public Dispatcher? Dispatcher
            {
                get => _dispatcher;
                set => _dispatcher = value;
            }
        }

        /// <inheritdoc cref="IInkStrokeTipBuilder"/>
        public abstract class InkStrokeTipBuilder : IInkStrokeTipBuilder
        {
            /// <summary>
            /// 后置点的数量
            /// </summary>
            public const int RearPointCount = 8;

            /// <summary>
            /// 当前笔画
            /// </summary>
            private StrokeTipVisual? _strokeTipVisual;

            /// <summary>
            /// Valid only after CreateStroke; Redraw before it fails on the null value.
            /// </summary>
            protected StrokeTipVisual BuildingStroke
            {
                get => _strokeTipVisual!;
                set => _strokeTipVisual = value;
            }

            /// <summary>
            /// 添加前置点
            /// </summary>
            /// <param name="stylusPoint">一组点</param>
            /// <param name="timestamp">时间戳，暂时没什么吊用，因为只使用一组前置点，基础假设是读写器实际是跑60帧</param>
            /// <returns>已经可以开始构建了的点</returns>
            public abstract StylusPointCollection? AddPoint(StylusPoint stylusPoint, int timestamp = -1);

            /// <summary>
            /// 创建一个笔划
            /// </summary>
            /// <returns></returns>
            public virtual DrawingVisual CreateStroke()
            {
                // Brush and DrawingAttributes must already be set; InitStrokeTipBuilder assigns
                // both before calling this.
                BuildingStroke = new StrokeTipVisual(Brush, DrawingAttributes);
                return BuildingStroke;
            }

            public virtual void Redraw()
            {
                // Repaints the tip visual from the points not yet released as segments.
                BuildingStroke.Redraw(StrokeTipCollection);
            }

            /// <summary>
            /// The points currently held back by the builder, drawn as the live tip; null when
            /// there are none.
            /// </summary>
            public abstract StylusPointCollection? StrokeTipCollection { get; }

            /// <summary>
            /// 绘图属性
            /// </summary>
            public DrawingAttributes DrawingAttributes
            {
                get => _drawingAttributes!;
                set => _drawingAttributes = value;
            }

            private DrawingAttributes? _drawingAttributes;

            /// <summary>
            /// 笔刷
            /// </summary>
            public SolidColorBrush Brush
            {
                get => _brush!;
                set => _brush = value;
            }

            private SolidColorBrush? _brush;

#pragma warning disable 618
            /// <summary>
            /// 获取当前构建的笔划
            /// </summary>
            /// <returns></returns>
            [Obsolete("此方法毫无作用，请不要再次使用")]
            [EditorBrowsable(EditorBrowsableState.Never)]
            public DrawingVisual GetBuildingStroke()
            {
                return BuildingStroke;
            }
#pragma warning restore 618
        }

        /// <summary>
        /// Only the hidden GetBuildingStroke method is declared.
        /// </summary>
        [Obsolete("此接口毫无作用，请不要再次使用")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public interface IInkStrokeTipBuilder
        {
            [Obsolete("此方法毫无作用，请不要再次使用")]
            [EditorBrowsable(EditorBrowsableState.Never)]
            DrawingVisual GetBuildingStroke();
        }

        /// <summary>
        /// Factory for per-stroke tip builders; DynamicRenderer implements it and InkRenderer calls
        /// it once per Down.
        /// </summary>
        public interface IInkStrokeTipBuilderBuilder
        {
            InkStrokeTipBuilder GetInkStrokeTipBuilder();
        }

        /// <summary>
        /// 画笔描细节的地方
        /// </summary>
        public class HardPenInkStrokeTipBuilder : InkStrokeTipBuilder
        {
            /// <summary>
            /// Reused buffer returned by StrokeTipCollection; its contents are replaced on every
            /// read, so callers must not keep it across calls.
            /// </summary>
            private StylusPointCollection? _tempStylusPointCollection = null;

            /// <summary>
            /// Created lazily by the first AddPoint with room for 18 points (RearPointCount + 8 +
            /// 2).
            /// </summary>
            private StylusPointQueue? _frontPointQueue;

            public override StylusPointCollection? AddPoint(StylusPoint stylusPoint, int timestamp = -1)
            {
                // The first point only starts the queue; nothing can be released yet.
                if (_frontPointQueue == null)
                {
                    _frontPointQueue = new StylusPointQueue(RearPointCount + 8 + 2);

                    _frontPointQueue.Enqueue(stylusPoint);
                    return null;
                }

                StylusPointCollection? stylusPointCollection = null;

                // Once 16 points (RearPointCount + 8) are waiting, the oldest 8 are dequeued, and
                // the point then left at index 0 is copied too without being removed, so
                // consecutive segments share an endpoint. Example: the 17th call releases points 1
                // to 9 and leaves 9 to 17 queued; the 25th call releases 9 to 17.
                if (_frontPointQueue.Count == (RearPointCount + 8))
                {
                    stylusPointCollection = new StylusPointCollection(stylusPoint.Description);
                    for (int i = 0; i < 8; i++)
                    {
                        stylusPointCollection.Add(_frontPointQueue.Dequeue());
                    }

                    stylusPointCollection.Add(_frontPointQueue[0]);
                }

                // The new point is queued after the check, so it is never part of the segment
                // released by this same call.
                _frontPointQueue.Enqueue(stylusPoint);
                return stylusPointCollection;
            }

            public override StylusPointCollection? StrokeTipCollection
            {
                get
                {
                    // An empty or missing queue means no tip to draw.
                    if (_frontPointQueue is null or {Count: 0})
                    {
                        return null;
                    }

                    if (_tempStylusPointCollection == null)
                    {
                        // The buffer takes the description of the first queued point the first
                        // time it is built, with room for the maximum queue length.
                        _tempStylusPointCollection =
                            new StylusPointCollection(_frontPointQueue[0].Description,
                                RearPointCount + 8 + 2);
                    }

                    StylusPointCollection stylusPointCollection = _tempStylusPointCollection;

                    // The queued points are copied into the reused buffer, so the tip always shows
                    // exactly the points not yet released.
                    _frontPointQueue.CopyToStylusPointCollection(stylusPointCollection);
                    return stylusPointCollection;
                }
            }

            public override void Redraw()
            {
                // Skips the redraw until at least one point is queued, avoiding a null tip
                // collection.
                if (_frontPointQueue is null or {Count: 0})
                {
                    return;
                }

                base.Redraw();
            }
        }

        /// <summary>
        /// 渲染处理对象的类
        /// </summary>
        public class InkRenderer
        {
            /// <summary>
            /// True for any subclass of InkRenderer; it routes segment creation through
            /// CreateStrokeVisual.
            /// </summary>
            private readonly bool _isOverload;
            /// <summary>
            /// Also true for any subclass; it makes RenderPackets go through OnRenderPackets first.
            /// </summary>
            private readonly bool _canCallOverloadRenderPackets;

            /// <summary>
            /// 构造器
            /// </summary>
            public InkRenderer()
            {
                // Both flags are fixed at construction from the runtime type, so the plain
                // InkRenderer never takes the virtual detours.
                this._isOverload = _canCallOverloadRenderPackets = this.GetType() != typeof(InkRenderer);
            }

            /// <summary>
            /// 处理下精灵
            /// </summary>
            /// <param name="stylusPointCollectionInfo"></param>
            public void InitStrokeTipBuilder(StylusPointCollectionInfo stylusPointCollectionInfo)
            {
                // Starts a stroke: obtains a fresh tip builder, gives it the stroke's brush and
                // attributes, creates its tip visual in the container, records that visual in the
                // StrokeVisualList, and renders the Down points as the start.
                StrokeInfo? strokeInfo = stylusPointCollectionInfo.StrokeInfo;
                InkRenderInfo? inkRenderInfo = strokeInfo.InkRenderInfo;

                InkStrokeTipBuilder? inkStrokeTipBuilder =
                    inkRenderInfo.InkStrokeTipBuilderBuilder.GetInkStrokeTipBuilder();
                inkStrokeTipBuilder.Brush = strokeInfo.FillSolidColorBrush;
                inkStrokeTipBuilder.DrawingAttributes = strokeInfo.DrawingAttributes;

                inkRenderInfo.StrokeTipBuilder = inkStrokeTipBuilder;

                ContainerVisual visual = inkRenderInfo.ContainerVisual;
                // The tip visual is added before any segment, so later segment visuals are added
                // after it.
                DrawingVisual drawingVisual = inkRenderInfo.StrokeTipBuilder.CreateStroke();
                visual.Children.Add(drawingVisual);

                inkRenderInfo.StrokeVisualList.StrokeTipVisual = drawingVisual;
                RenderPackets(stylusPointCollectionInfo, isStartPoint: true);
            }

            /// <summary>
            /// 处理绘制逻辑
            /// </summary>
            /// <param name="stylusPointCollectionInfo"></param>
            /// <param name="isStartPoint">是否是启始点</param>
            /// <param name="canCallVirtualMethod">当 DynamicRenderer 对象想调整此对象的方法时，是否调用自定义的过程</param>
            public void RenderPackets(StylusPointCollectionInfo stylusPointCollectionInfo, bool isStartPoint = false,
                bool canCallVirtualMethod = true)
            {
                // A subclass enters through OnRenderPackets; its default implementation calls back
                // here with canCallVirtualMethod false, which runs the base loop below instead of
                // recursing.
                if (_canCallOverloadRenderPackets && canCallVirtualMethod)
                {
                    OnRenderPackets(stylusPointCollectionInfo, isStartPoint);
                    return;
                }

                StrokeInfo? strokeInfo = stylusPointCollectionInfo.StrokeInfo;
                InkRenderInfo inkRenderInfo = strokeInfo.InkRenderInfo;
                // Every point goes through the tip builder. Each segment it releases becomes a
                // StrokeVisual that is added to the container and to the StrokeVisualList, then
                // drawn.
                foreach (StylusPoint stylusPoint in stylusPointCollectionInfo.StylusPlugInCollection)
                {
                    StylusPointCollection? stylusPointCollection =
                        inkRenderInfo.StrokeTipBuilder!.AddPoint(stylusPoint, stylusPointCollectionInfo.Timestamp);

                    if (stylusPointCollection != null)
                    {
                        Visual_.StrokeVisual visual;

                        // Subclasses build segments through CreateStrokeVisual; the base class
                        // constructs them directly.
                        if (_isOverload)
                        {
                            visual = CreateStrokeVisual(strokeInfo, stylusPointCollection);
                        }
                        else
                        {
                            visual = new Visual_.StrokeVisual(strokeInfo.FillSolidColorBrush,
                                strokeInfo.DrawingAttributes,
                                stylusPointCollection);
                        }

                        inkRenderInfo.ContainerVisual.Children.Add(visual);
                        inkRenderInfo.StrokeVisualList.AddLast(visual);
                        visual.Redraw();
                    }
                }

                // After the whole packet, the tip is repainted so the held-back points stay
                // visible until later segments take them over.
                inkRenderInfo.StrokeTipBuilder!.Redraw();
            }

            /// <summary>
            /// Override point for subclasses; calling base or RenderPackets with
            /// canCallVirtualMethod false runs the standard drawing.
            /// </summary>
            protected virtual void OnRenderPackets(StylusPointCollectionInfo stylusPointCollectionInfo,
                bool isStartPoint = false)
            {
                RenderPackets(stylusPointCollectionInfo, isStartPoint, false);
            }

            /// <summary>
            /// Only renders the packet through RenderPackets; the tip builder itself is left in
            /// place.
            /// </summary>
            public void CleanStrokeTipBuilder(StylusPointCollectionInfo stylusPointCollectionInfo)
            {
                RenderPackets(stylusPointCollectionInfo);
            }

            /// <summary>
            /// Override to change how released segments look; the default uses the stroke's brush
            /// and drawing attributes.
            /// </summary>
            protected virtual Visual_.StrokeVisual CreateStrokeVisual(StrokeInfo strokeInfo,
                StylusPointCollection stylusPointCollection)
            {
                return new Visual_.StrokeVisual(strokeInfo.FillSolidColorBrush,
                    strokeInfo.DrawingAttributes,
                    stylusPointCollection);
            }
        }

        #endregion

        #region 内部抽象 存储：笔划组件

        /// <summary>
        /// 笔划信息
        /// </summary>
        public class StrokeInfo
        {
            /// <summary>
            /// Brush, attributes and render info are required; start time also seeds LastTime, so
            /// the first Move is compared against the Down's timestamp.
            /// </summary>
            public StrokeInfo(int stylusDeviceId,
                [NotNull] DrawingAttributes drawingAttributes,
                [NotNull] SolidColorBrush fillSolidColorBrush,
                int startTime,
                [NotNull]
                InkRenderInfo inkRenderInfo)
            {
                _stylusDeviceId = stylusDeviceId;
                _drawingAttributes = drawingAttributes ?? throw new ArgumentNullException(nameof(drawingAttributes));
                _fillSolidColorBrush = fillSolidColorBrush ??
                                       throw new ArgumentNullException(nameof(fillSolidColorBrush));
                _startTime = startTime;
                this._lastTime = startTime;
                // Built from the same drawing attributes the stroke renders with.
                this.StrokeNodeIterator = new StrokeNodeIterator(drawingAttributes);
                _inkRenderInfo = inkRenderInfo ?? throw new ArgumentNullException(nameof(inkRenderInfo));
            }

            #region 属性

            /// <summary>
            /// 已经抬起触摸对象
            /// </summary>
            public bool SeenUp
            {
                get => _seenUp;
                set => _seenUp = value;
            }

            /// <summary>
            /// 触发下压
            /// </summary>
            public bool HasDown
            {
                get => _hasDown;
                set => _hasDown = value;
            }

            /// <summary>
            /// 是否属于缺失状态
            /// </summary>
            public bool IsException => IsDoubleDown || (SeenUp && !HasDown);

            /// <summary>
            /// 连续两次接收到 Down 事件
            /// </summary>
            public bool IsDoubleDown
            {
                get => _isDoubleDown;
                set => _isDoubleDown = value;
            }

            /// <summary>
            /// Move 次数
            /// </summary>
            public int MoveCount
            {
                get => _moveCount;
                set => _moveCount = value;
            }

            /// <summary>
            /// NaN until the first UpdateLastRawPoint. A distance measured from NaN is NaN, which
            /// never exceeds the limit, so such an entry always counts as near.
            /// </summary>
            private Point _lastRawPoint = new Point(Double.NaN, Double.NaN);

            internal Point LastRawPoint
            {
                get => _lastRawPoint;
                private set => _lastRawPoint = value;
            }

            /// <summary>
            /// 更新最后一个 <see cref="StylusPointCollection"/> 对应的坐标值
            /// </summary>
            /// <param name="stylusPointCollection"></param>
            public void UpdateLastRawPoint(StylusPointCollection stylusPointCollection)
            {
                // An empty packet leaves the previous point in place, which is why the empty Up
                // collections do not reset the distance reference.
                if (stylusPointCollection.Count > 0)
                {
                    StylusPoint stylusPoint = stylusPointCollection[stylusPointCollection.Count - 1];
                    LastRawPoint = stylusPoint.ToPoint();
                }
            }

            /// <summary>
            /// 是否是远距离的点
            /// </summary>
            /// <param name="stylusPointCollection"></param>
            /// <returns></returns>
            public bool IsLongDistancePoint(StylusPointCollection stylusPointCollection)
            {
                // Compares the packet's first point with the last stored point using the squared
                // length, so no square root is taken. The limit 450 is about 21.2 units. Example:
                // from (0,0), a point at (15,15) gives 450, which is near, while (20,10) gives
                // 500, which is far. An empty packet is never far.
                if (stylusPointCollection.Count > 0)
                {
                    StylusPoint stylusPoint = stylusPointCollection[0];
                    Point point = stylusPoint.ToPoint();
                    double lengthSquared = (LastRawPoint - point).LengthSquared;
                    return lengthSquared > 450;
                }

                return false;
            }

            public bool LostCapture
            {
                get => _lostCapture;
                set => _lostCapture = value;
            }

            /// <summary>
            /// 触摸设备 Id
            /// </summary>
            public int StylusDeviceId
            {
                get => _stylusDeviceId;
            }

            /// <summary>
            /// 绘制属性
            /// </summary>
            [NotNull]
            public DrawingAttributes DrawingAttributes => _drawingAttributes;

            /// <summary>
            /// 填充颜色属性
            /// </summary>
            [NotNull]
            public SolidColorBrush FillSolidColorBrush => _fillSolidColorBrush;

            /// <summary>
            /// 开始时间
            /// </summary>
            public int StartTime => _startTime;

            /// <summary>
            /// 上次的时间
            /// </summary>
            public int LastTime
            {
                get => _lastTime;
                set => _lastTime = value;
            }

            /// <summary>
            /// 渐变宽度
            /// </summary>
            internal StrokeNodeIterator StrokeNodeIterator
            {
                get => _strokeNodeIterator;
                set => _strokeNodeIterator = value;
            }

            /// <summary>
            /// 笔划写到哪里去信息
            /// </summary>
            [NotNull]
            public InkRenderInfo InkRenderInfo => _inkRenderInfo;

            #endregion

            /// <summary>
            /// 给定的时间戳在当前笔划写的结束时间之后
            /// </summary>
            /// <param name="timestamp"></param>
            /// <returns></returns>
            public bool IsTimestampAfter(int timestamp)
            {
                // Once SeenUp is set, no later packet counts as newer.
                if (SeenUp == false)
                {
                    // Timestamps are ints that may wrap from int.MaxValue to negative values;
                    // LastTime >= StartTime means no wrap has happened yet within this stroke.
                    if (LastTime >= StartTime)
                    {
                        // Example without wrap: StartTime 100 and LastTime 500 accept 600, while
                        // 400 only passes the check below, which requires a negative new value.
                        if (timestamp >= LastTime)
                        {
                            // 正常情况，向真理靠近
                            return true;
                        }
                        else
                        {
                            // 异常情况：之前是正数，溢出到负数的情况下
                            return LastTime > 0 && timestamp < 0;
                        }
                    }
                    else
                    {
                        // 当 Last < Start 的情况，则开始已经发生溢出，溢出后的第一个点的时间戳变得非常非常大
                        // 所以判断此字典是否是 Last 之后的点，需要处理上溢出的范围
                        if (timestamp >= LastTime)
                        {
                            // 当是时间戳上溢出的时间戳时，得挡住，排除异常点
                            return timestamp <= StartTime;
                        }

                        return false;
                    }
                }

                return false;
            }

            private bool _seenUp;

            private bool _hasDown;

            private bool _isDoubleDown;

            private int _moveCount;

            private bool _lostCapture;

            private readonly int _stylusDeviceId;

            private readonly DrawingAttributes _drawingAttributes;

            private readonly SolidColorBrush _fillSolidColorBrush;

            private readonly int _startTime;

            private int _lastTime;

            private Sytazo.Internal.Ink.StrokeNodeIterator _strokeNodeIterator;

            private readonly InkRenderInfo _inkRenderInfo;
        }

        /// <summary>
        /// 存储 <see cref="StylusPointCollection"/> 信息的
        /// </summary>
        public class StylusPointCollectionInfo
        {
            /// <summary>
            /// Immutable bundle of one packet: its stroke, its points and its timestamp, passed
            /// through Run to the OnDown, OnMove and OnUp hooks.
            /// </summary>
            private readonly StrokeInfo _strokeInfo;

            private readonly StylusPointCollection _stylusPointCollection;

            private readonly int _timestamp;

            /// <summary>
            /// Both references are checked for null; an empty point collection is allowed and is
            /// how the forced Up renders carry no points.
            /// </summary>
            public StylusPointCollectionInfo([NotNull] StrokeInfo strokeInfo,
                [NotNull] StylusPointCollection stylusPoints, int timestamp)
            {
                _strokeInfo = strokeInfo ?? throw new ArgumentNullException(nameof(strokeInfo));
                _stylusPointCollection = stylusPoints ?? throw new ArgumentNullException(nameof(stylusPoints));
                _timestamp = timestamp;
            }

            /// <summary>
            /// 笔信息
            /// </summary>
            [NotNull]
            public StrokeInfo StrokeInfo => _strokeInfo;

            /// <summary>
            /// 含有属性的点集合
            /// </summary>
            [NotNull]
            public StylusPointCollection StylusPlugInCollection => _stylusPointCollection;

            /// <summary>
            /// 时间戳
            /// </summary>
            public int Timestamp => _timestamp;
        }

        #endregion
    }
}
