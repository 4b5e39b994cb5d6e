/*
 * Turns device input into ink strokes on the current slide, keeping one live DynamicInk per device
 * id while that device is down. A down creates an ink and replaces any ink still held for that id.
 * Each move appends points. An up either commits the ink at once through AddInkIntoSlide, or, for
 * a stroke shorter than MinDrawingTimeInMilliseconds with DelayInserting on, parks it in a pending
 * list and commits it once that time has passed since the stroke began. Live inks are drawn on the
 * slide's adorner layer and taken off it when committed or dropped. Subclasses supply the ink type
 * and the commit step, and can follow a stroke through the OnWriting hooks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Settings;
using Sytazo.Windows.Input;
using Sytazo.Windows.Threading;

namespace Sytazo.Paint.Inks
{
    public abstract class PenMode : WritingPenMode, IPenMode
    {
        /// <summary>
        /// 是否开启笔迹的美化
        /// </summary>
        private bool isBezierInterpolationEnabled;

        /// <summary>
        /// 是否延迟加入笔迹，使之有第一点落下到第一点抬起的时间。（可用于确定墨迹形状。）
        /// 此值为 <see langword="true"/> 时生效。
        /// </summary>
        private bool delayInserting = true;

        /// <summary>
        /// When false, all three device handlers ignore touch events, while other device types
        /// still write.
        /// </summary>
        private bool isTouchWritingEnabled = true;
        /// <summary>
        /// Inks whose device has lifted but which are still waiting out
        /// MinDrawingTimeInMilliseconds. They are no longer in dynamicInks, so the same device can
        /// start a new stroke while an earlier one is pending.
        /// </summary>
        private readonly List<DynamicInk> pendingDynamicInks = new List<DynamicInk>();
        private double minDrawingTimeInMilliseconds = 300;

        /// <summary>
        /// 存储笔迹路径的对象
        /// </summary>
        private readonly Dictionary<int/* deviceId */, DynamicInk> dynamicInks = new Dictionary<int, DynamicInk>();

        /// <summary>
        /// 使用默认的模式设置创建 <see cref="PenMode"/> 的新实例。
        /// <para>
        /// 注意，默认情况下，禁用交互功能，禁用触屏光标。子类可以设置
        /// protected 的构造函数以应用别的模式设置。
        /// </para>
        /// </summary>
        protected PenMode() : base(new ModeSettings
        {
            IsElementInteractionEnabled = false,
            IsTouchCursorVisible = false
        })
        {
        }

        /// <summary>
        /// 使用指定的模式设置创建 <see cref="PenMode"/> 的新实例。
        /// </summary>
        protected PenMode(ModeSettings modeSettings) : base(modeSettings)
        {
        }

        public bool DelayInserting
        {
            get => delayInserting;
            set => delayInserting = value;
        }

        public bool IsBezierInterpolationEnabled
        {
            get => isBezierInterpolationEnabled;
            set => isBezierInterpolationEnabled = value;
        }

        public bool IsTouchWritingEnabled
        {
            get => isTouchWritingEnabled;
            set => isTouchWritingEnabled = value;
        }

        protected abstract DynamicInk CreateDynamicInk();

        protected override void OnDeviceDown(ModeInputEventArgs e)
        {
            // 如果为触控输入，且处理触控输入的设定为 false
            // 那么直接跳过该事件的处理。
            if (e.Type == DeviceType.Touch && IsTouchWritingEnabled == false)
            {
                return;
            }

            // An entry is left for this id when no up was handled for the earlier stroke. It is
            // dropped with its visual and never committed, because AddDynamicInk uses
            // Dictionary.Add, which throws on a duplicate key.
            if (GetDynamicInk(e.Id) is not null)
            {
                DeleteDynamicInk(e.Id);
            }

            var dynamicInk = AddDynamicInk(e.Id);

            dynamicInk.AppendPoints(GetStylusPointsArray(e.GetStylusPoints()));
            OnWritingStarted(e, dynamicInk.InkId);
        }

        protected virtual void OnWritingStarted(ModeInputEventArgs e, string dynamicInkId)
        {
        }

        protected virtual void OnWritingContinued(ModeInputEventArgs e, string dynamicInkInkId)
        {
        }

        protected virtual void OnWritingCompleted(ModeInputEventArgs e, string dynamicInkInkId, Ink dynamicInkInk)
        {
        }

        protected override void OnDeviceMove(ModeInputEventArgs e)
        {
            // 如果为触控输入，且处理触控输入的设定为 false
            // 那么直接跳过该事件的处理。
            if (e.Type == DeviceType.Touch && IsTouchWritingEnabled == false)
            {
                return;
            }

            // A move for a device with no live ink starts a new one, and OnWritingStarted is not
            // raised for that ink.
            var dynamicInk = GetDynamicInk(e.Id);
            if (dynamicInk is null)
            {
                dynamicInk = AddDynamicInk(e.Id);
            }

            dynamicInk.AppendPoints(GetStylusPointsArray(e.GetStylusPoints()));
            OnWritingContinued(e, dynamicInk.InkId);
        }

        protected override void OnDeviceUp(ModeInputEventArgs e)
        {
            // 如果为触控输入，且处理触控输入的设定为 false
            // 那么直接跳过该事件的处理。
            if (e.Type == DeviceType.Touch && IsTouchWritingEnabled == false)
            {
                return;
            }

            var dynamicInk = GetDynamicInk(e.Id);

            // An up with no live ink, for example after switch-off emptied the dictionary, ends
            // here without a completion callback.
            if (dynamicInk is null)
            {
                return;
            }

            dynamicInk.AppendPoints(GetStylusPointsArray(e.GetStylusPoints()));

            // Measured from the ink's creation, that is, from the down or first move of this
            // stroke, using local wall-clock time.
            var time = (DateTime.Now - dynamicInk.CreatedTime).TotalMilliseconds;

            // 如果书写时间已超过设置的延迟时间，或不需要延迟加入
            if (time > MinDrawingTimeInMilliseconds || !DelayInserting)
            {
                // 准备删除，绘制一个全新的 InkCanvasInk 进去
                DeleteDynamicInk(e.Id);

                // OnWritingCompleted runs after the commit, so the hook receives whatever Ink the
                // subclass stored on the dynamic ink in AddInkIntoSlide.
                this.AddInkIntoSlide(dynamicInk);
                OnWritingCompleted(e, dynamicInk.InkId, dynamicInk.Ink);
                return;
            }

            // For a short stroke with the delay on, the ink leaves the dictionary so the device id
            // is free again, but its visual stays on the adorner layer. For example, a 120 ms
            // stroke with the default 300 ms waits another 180 ms.
            DeleteDynamicInk(e.Id, false);
            pendingDynamicInks.Add(dynamicInk);
            // The callback removes the visual through the dispatcher and commits only if the ink
            // is still pending. OnSwitchOff empties the pending list, so an ink it already handled
            // is not added a second time.
            DispatcherTask.Start(MinDrawingTimeInMilliseconds - time, () =>
            {
                // With no slide, nothing is removed or committed, and the ink stays in the pending
                // list.
                if (this.CurrentSlide == null)
                {
                    return;
                }

                DeleteDynamicInk(dynamicInk, false);
                if (pendingDynamicInks.Contains(dynamicInk))
                {
                    pendingDynamicInks.Remove(dynamicInk);
                    this.AddInkIntoSlide(dynamicInk);
                    OnWritingCompleted(e, dynamicInk.InkId, dynamicInk.Ink);
                }
            });
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private StylusPoint[] GetStylusPointsArray(IEnumerable<StylusPoint> stylusPoints)
        {
            // StylusPoint is a struct, so the points are copied into an array. Assigning through
            // array[i] edits the stored element itself.
            var array = stylusPoints.ToArray();
            
            // 忽略压感
            if (InkBoardSettings.IgnorePressure)
            {
                for (int i = 0; i < array.Length; i++)
                {
                    // With IgnorePressure set, every point gets the same pressure of 0.5, whatever
                    // the device reported.
                    array[i].PressureFactor = 1 / 2f;
                }
            }

            return array;
        }

        protected override void OnSwitchOn()
        {
            base.OnSwitchOn();
        }

        protected override void OnSwitchOff()
        {
            base.OnSwitchOff();

            // Inks still under a device are discarded: their visuals are removed and they are
            // never committed.
            DeleteAllDynamicInks();

            foreach (var dynamicInk in pendingDynamicInks)
            {
                // The visual is removed at once here, unlike the queued removal in the timer
                // callback.
                DeleteDynamicInk(dynamicInk);

                // A pending ink is committed here only when the IsWithin check of its creation
                // time against MinDrawingTimeInMilliseconds fails; otherwise it is dropped. This
                // path raises no OnWritingCompleted, even for committed inks.
                if (!dynamicInk.CreatedTime.IsWithin(MinDrawingTimeInMilliseconds))
                {
                    this.AddInkIntoSlide(dynamicInk);
                }
            }

            // Emptying the list makes any timer still scheduled find its ink missing and skip the
            // commit.
            pendingDynamicInks.Clear();
        }

        /// <summary>
        /// 最小绘制时间（毫秒），使用时请确保处理大于此时间产生的事件。
        /// <para>
        /// 实验证明如果需要比较自然地减小动态笔画到静态笔画的跳跃感，请使用 300 此值。（TB98-pro，2020/1/13）
        /// </para> 
        /// </summary>
        public double MinDrawingTimeInMilliseconds
        {
            get => minDrawingTimeInMilliseconds;
            set => minDrawingTimeInMilliseconds = value;
        }

        /// <summary>
        /// Looked up from the current slide on every access rather than cached.
        /// </summary>
        protected InkBoardSettings InkBoardSettings => CurrentSlide.GetSettings<InkBoardSettings>();

        protected RecordWritingModeSettings RecordWritingModeSettings => CurrentSlide.GetSettings<RecordWritingModeSettings>();

        /// <summary>
        /// 将指定的动态画笔转换为静态笔画并加入到墨迹图层中。
        /// </summary>
        protected internal virtual void AddInkIntoSlide(DynamicInk dynamicInk)
        {
        }

        internal DynamicInk AddDynamicInk(int deviceId)
        {
            // Both flags are copied at creation, so changing IsBezierInterpolationEnabled or the
            // recording setting affects only strokes started afterwards.
            var dynamicInk = CreateDynamicInk();
            dynamicInk.IsBezierInterpolationEnabled = IsBezierInterpolationEnabled;
            dynamicInk.NeedCollectStrokeDetails = RecordWritingModeSettings.NeedCollectStrokeDetails;

            this.dynamicInks.Add(deviceId, dynamicInk);
            // When the slide has no adorner layer, the ink is still tracked and receives points
            // but is not shown.
            this.DynamicInkLayer?.Add(dynamicInk);
            return dynamicInk;
        }

        internal void DeleteDynamicInk(int deviceId, bool deleteVisial = true)
        {
            // Passing false keeps the visual on the layer; OnDeviceUp uses this to leave a short
            // stroke visible while it is pending. The indexer throws KeyNotFoundException for an
            // absent id, so callers here pass only ids known to be present.
            if (deleteVisial)
            {
                this.DynamicInkLayer?.Remove(this.dynamicInks[deviceId]);
            }

            this.dynamicInks.Remove(deviceId);
        }

        /// <summary>
        /// Removes only the visual and leaves the dictionary unchanged. With immediately false, the
        /// removal is queued on the layer's dispatcher instead of done now.
        /// </summary>
        internal void DeleteDynamicInk(DynamicInk dynamicInk, bool immediately = true)
        {
            if (this.CurrentSlide == null)
            {
                return;
            }

            var inkLayer = this.DynamicInkLayer;
            if (inkLayer != null)
            {
                if (immediately)
                {
                    inkLayer.Remove(dynamicInk);
                    return;
                }

                inkLayer.Dispatcher.InvokeAsync(() =>
                {
                    inkLayer.Remove(dynamicInk);
                });
            }
        }

        internal DynamicInk GetDynamicInk(int id)
        {
            if (this.dynamicInks.TryGetValue(id, out var dynamicInk))
            {
                return dynamicInk;
            }

            return null;
        }

        internal void DeleteAllDynamicInks()
        {
            // The keys are copied first, because removing entries while enumerating the live key
            // collection throws InvalidOperationException.
            foreach (var id in this.dynamicInks.Keys.ToArray())
            {
                DeleteDynamicInk(id);
            }
        }

        internal DynamicInk[] GetAllDynamicInks()
        {
            return this.dynamicInks.Values.ToArray();
        }

        protected void InsertAddingOperation(Element element)
        {
            var operation = new AddElementsOperation(CurrentSlide, element);
            // No undo entry is recorded when the board has no undo/redo provider for the slide.
            Board.GetUndoRedoProvider(CurrentSlide)?.Insert(operation);
        }

        private AdornerLayer DynamicInkLayer
        {
            get
            {
                if (this.CurrentSlide == null)
                {
                    return null;
                }

                // AdornerLayer.GetAdornerLayer returns null when no adorner layer exists above the
                // slide in the visual tree, so every use of this property checks for null.
                return AdornerLayer.GetAdornerLayer(this.CurrentSlide);
            }
        }
    }
}
