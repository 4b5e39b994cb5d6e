/*
 * Turns pointer input into erasing: HighPrecisionEraserMode is a composite mode whose only
 * operation is a HighPrecisionEraserModeOperation, and it forwards that operation's completion
 * event. The operation keeps one eraser handler per input id and sends it start, continue and
 * finish calls built from stylus width, height, azimuth and the board's content scale. When the
 * input ends, it finishes every handler on the slide dispatcher, gathers removed elements and inks
 * from the shared ErasingSynchronizer into one undo entry, and raises ErasingCompleted. OnSwitchOn
 * must run first, because it loads the settings and creates the synchronizer; OnInputStarting then
 * resets per-session state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Documents;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Inks.HighPrecision.Erasing;
using Sytazo.Paint.Inks.HighPrecision.Erasing.CircleErasing;
using Sytazo.Paint.Inks.HighPrecision.Erasing.CornerRadiusRectangleErasing;
using Sytazo.Paint.Settings;
using Sytazo.Windows;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Inks.HighPrecision.Erasing
{
    public class HighPrecisionEraserMode : CompositeMode, IEraserMode
    {
        private readonly HighPrecisionEraserModeOperation _modeOperation;

        public HighPrecisionEraserMode(HighPrecisionEraserModeOperation modeOperation = null, bool isElementInteractionEnabled = false) :
            base(new ModeSettings
            {
                IsElementInteractionEnabled = isElementInteractionEnabled
            })
        {
            // The same operation instance becomes the mode's only entry in ModeOperations and the
            // target of the event forwarding below, so subscribers hear from whichever operation
            // was passed in.
            _modeOperation = modeOperation ?? new HighPrecisionEraserModeOperation();
            ModeOperations = new List<IModeOperation>
            {
                _modeOperation
            };
        }

        /// <summary>
        /// No handler list is kept on the mode; adding and removing go straight to the operation's
        /// event.
        /// </summary>
        public event EventHandler<ErasingCompletedEventArgs> ErasingCompleted
        {
            add => _modeOperation.ErasingCompleted += value;
            remove => _modeOperation.ErasingCompleted -= value;
        }
    }

    public class HighPrecisionEraserModeOperation : IModeDownMoveUpOperation, IModePrepareOperation, IModeInputPrepareOperation
    {
        /// <summary>
        /// Keyed by input id. The first down, move or up for an id creates a handler, which is
        /// reused for that id until OnInputCompleted clears the dictionary.
        /// </summary>
        protected Dictionary<int, IHighPrecisionEraserHandler> EraserInkHandlerList { get; } = new Dictionary<int, IHighPrecisionEraserHandler>();
        /// <summary>
        /// Angle in degrees. It is overwritten on every touch event and shifted by the mouse wheel,
        /// and it is the value used when a stylus point has no azimuth.
        /// </summary>
        private double Rotation { get; set; } = 0;

        protected EraserSettings EraserSettings { get; set; }
        protected HighPrecisionEraserBoardSettings HighPrecisionEraserBoardSettings { get; set; }
        /// <summary>
        /// MonitorSize and SlideMonitorRadio are captured in OnInputStarting and turn raw device
        /// contact size into slide units in GetTouchSize.
        /// </summary>
        protected Size MonitorSize { get; private set; }
        protected Size SlideMonitorRadio { get; private set; }

        public Slide CurrentSlide { get; set; }

        protected ErasingSynchronizer ErasingSynchronizer { get; set; }

        public event EventHandler<ErasingCompletedEventArgs> ErasingCompleted;

        /// <summary>
        /// 获取黑板
        /// </summary>
        [CanBeNull]
        protected Board GetBoard()
        {
            // 挂载在 Board 上的，肯定是黑板
            return CurrentSlide?.Parent as Board;
        }

        /// <summary>
        /// 获取或者创建橡皮擦的墨迹处理器
        /// </summary>
        /// <param name="e">输入的参数</param>
        protected virtual IHighPrecisionEraserHandler GetOrCreatorEraserInkHandler(ModeInputEventArgs e)
        {
            // 获取是否存在对应输入设备的橡皮擦的墨迹处理器缓存，如果有，则返回
            if (!EraserInkHandlerList.TryGetValue(e.Id, out var eraserInkHandler))
            {
                // 如果没有创建 HighPrecisionEraserInkHandler 那么需要创建一个
                if (HighPrecisionEraserBoardSettings.HighPrecisionEraserInkHandlerCreator != null)
                {
                    // A configured creator delegate takes precedence over the handler type
                    // setting.
                    eraserInkHandler = HighPrecisionEraserBoardSettings.HighPrecisionEraserInkHandlerCreator(e);
                }
                else if (HighPrecisionEraserBoardSettings.HighPrecisionEraserInkHandlerType == HighPrecisionEraserInkHandlerType.CircleEraser)
                {
                    eraserInkHandler = new CircleEraserHandler(e.Id, CurrentSlide, EraserSettings, GetBoard(), ErasingSynchronizer);
                }
                else
                {
                    // Every handler type other than CircleEraser falls through to the
                    // rounded-rectangle handler.
                    eraserInkHandler = new CornerRadiusRectangleEraserHandler(e.Id, CurrentSlide, EraserSettings, GetBoard(), ErasingSynchronizer);
                }

                // 缓存该墨迹处理器
                EraserInkHandlerList[e.Id] = eraserInkHandler;
            }

            return eraserInkHandler;
        }

        protected virtual EraserTouchEventArgs GetEraserTouchEventArgs(InputContext context)
        {
            // Storing the result lets later points without azimuth keep the last known angle,
            // because GetRotation falls back to this property.
            Rotation = GetRotation(context);
            Size size = GetTouchSize(context);

            double scaleX = 1;
            double scaleY = 1;
            if (CurrentSlide.Parent is Board board)
            {
                scaleX = board.ContentScaleX;
                scaleY = board.ContentScaleY;
            }

            var modeInputEventArgs = context.ModeInputEventArgs;
            // The size is passed height first, then width, and the rotation is offset by 90
            // degrees; for example, a rotation of 0 is sent as 90.
            return new EraserTouchEventArgs(modeInputEventArgs.Id, modeInputEventArgs.Position.X, modeInputEventArgs.Position.Y, size.Height, size.Width, Rotation + 90, scaleX, scaleY);
        }

        protected virtual Size GetTouchSize(InputContext context)
        {
            StylusPoint stylusPoint = context.FirstStylusPoint;
            double scaleX = 1;
            double scaleY = 1;
            if (CurrentSlide.Parent is Board board)
            {
                scaleX = board.ContentScaleX;
                scaleY = board.ContentScaleY;
            }

            // The default size is divided by the content scale so it keeps its on-screen size; for
            // example, a width of 40 at scale 2 becomes 20.
            double width = EraserSettings.DefaultEraserSize.Width / scaleX;
            if (stylusPoint.HasProperty(StylusPointProperties.Width))
            {
                width = stylusPoint.GetPropertyValue(StylusPointProperties.Width);
                StylusPointPropertyInfo propertyInfo = stylusPoint.Description.GetPropertyInfo(StylusPointProperties.Width);
                if (propertyInfo != null)
                {
                    // Raw contact width is mapped from the device range to monitor pixels, then to
                    // slide units. For example, 100 of a maximum 1000 on a 1920-pixel monitor with
                    // ratio 1 gives 192. Without property info, the raw value is kept.
                    width = width * MonitorSize.Width / propertyInfo.Maximum / SlideMonitorRadio.Width;
                }
            }

            double height = EraserSettings.DefaultEraserSize.Height / scaleY;
            if (stylusPoint.HasProperty(StylusPointProperties.Height))
            {
                height = stylusPoint.GetPropertyValue(StylusPointProperties.Height);
                StylusPointPropertyInfo propertyInfo = stylusPoint.Description.GetPropertyInfo(StylusPointProperties.Height);
                if (propertyInfo != null)
                {
                    height = height * MonitorSize.Height / propertyInfo.Maximum / SlideMonitorRadio.Height;
                }
            }

            // The same constant sets a lower bound for both axes after scaling; at scale 2 neither
            // width nor height can drop below 15.
            const int size = 30;
            double realMaxMeasureSize = size / scaleX;
            if (width < realMaxMeasureSize)
            {
                width = realMaxMeasureSize;
            }

            double realMinMeasureSize = size / scaleY;
            if (height < realMinMeasureSize)
            {
                height = realMinMeasureSize;
            }

            return new Size(width, height);
        }

        protected virtual double GetRotation(InputContext context)
        {
            double rotation = 0;
            StylusPoint stylusPoint = context.FirstStylusPoint;
            if (stylusPoint.HasProperty(StylusPointProperties.AzimuthOrientation))
            {
                int azimuthOrientation = stylusPoint.GetPropertyValue(StylusPointProperties.AzimuthOrientation);
                StylusPointPropertyInfo propertyInfo = stylusPoint.Description.GetPropertyInfo(StylusPointProperties.AzimuthOrientation);
                if (propertyInfo != null)
                {
                    // Radian values are divided by the resolution, turned into degrees and
                    // negated; for example, 3142 at resolution 1000 gives about -180.02. Other
                    // units are only divided by the resolution and are not negated.
                    if (propertyInfo.Unit == StylusPointPropertyUnit.Radians)
                    {
                        rotation = -((azimuthOrientation / (double)propertyInfo.Resolution)) * 180.0 / Math.PI;
                    }
                    else
                    {
                        rotation = azimuthOrientation / (double)propertyInfo.Resolution;
                    }
                }
            }
            else
            {
                // Without azimuth, the angle from the previous event or the mouse wheel is used.
                rotation = Rotation;
            }

            return rotation;
        }

        protected virtual void AddUndoRedo(IEnumerable<IOperation> operations)
        {
            // 由于这里是子线程，应该不方便同步操作UI线程的东西，所以这里的撤销恢复不再从UI线程操作
            if (operations.Any())
            {
                // All removals from one input session go into a single combined operation, so one
                // undo restores them together. Nothing is inserted when there are no operations or
                // no provider.
                Board.GetUndoRedoProvider(CurrentSlide)?.Insert(new ElementCombinationOperation(CurrentSlide, operations.ToArray()));
            }
        }

        public void OnSwitchOn()
        {
            var board = GetBoard();
            // Requires CurrentSlide to be parented by a Board, since GetBoard's result is used
            // without a null check.
            EraserSettings = board.GetSettings<EraserSettings>();
            HighPrecisionEraserBoardSettings = board.GetSettings<HighPrecisionEraserBoardSettings>();
            ErasingSynchronizer = new ErasingSynchronizer(CurrentSlide);
            CurrentSlide.MouseWheel += CurrentSlide_MouseWheel;
        }

        public void OnSwitchOff()
        {
            // Unsubscribes the handler attached in OnSwitchOn.
            CurrentSlide.MouseWheel -= CurrentSlide_MouseWheel;
        }

        /// <summary>
        /// Monitor size and scaling ratio are re-read at the start of each input session, in case
        /// the window has moved to another monitor, and the synchronizer's collected removals are
        /// reset.
        /// </summary>
        public void OnInputStarting(ModeInputEventArgs e)
        {
            // 重置
            MonitorSize = CurrentSlide.GetMonitor().PixelBounds.Size;
            SlideMonitorRadio = CurrentSlide.GetScalingRatioToDevice();
            ErasingSynchronizer.Reset();
        }

        public void OnInputCompleted(ModeInputEventArgs e)
        {
            // 获取橡皮擦处理器的副本列表
            List<KeyValuePair<int, IHighPrecisionEraserHandler>> eraserInkHandlerList = EraserInkHandlerList.ToList();
            // The handlers are copied before the dictionary is cleared below, so this queued
            // callback still reaches them. Because it runs asynchronously, CompleteEraser may run
            // after the undo entry is added and the event is raised.
            CurrentSlide.Dispatcher.InvokeAsync(() =>
            {
                // 完成橡皮擦处理
                foreach (var eraserInkHandler in eraserInkHandlerList)
                {
                    eraserInkHandler.Value.CompleteEraser();
                }
            });

            EraserInkHandlerList.Clear();
            // The synchronizer returns the element and ink removals gathered since the last Reset,
            // and these become the undo operations.
            var removeElements = ErasingSynchronizer.FinishEraseElements();
            var removeInks = ErasingSynchronizer.FinishEraseInks();

            // 命令的撤销恢复
            AddUndoRedo(removeElements.Concat(removeInks));

            // UWP元素擦除不会手动设置IsNoOp. 报ErasingCompleted事件传递橡皮擦擦除情况
            ErasingCompleted?.Invoke(this, new ErasingCompletedEventArgs(true));
        }

        public void OnDeviceDown(ModeInputEventArgs e)
        {
            // 获取橡皮擦墨迹处理器
            IHighPrecisionEraserHandler eraserInkHandler = GetOrCreatorEraserInkHandler(e);

            // 开始擦除
            eraserInkHandler.StartEraser(GetEraserTouchEventArgs(new InputContext(e, InputInfo.Started)));
        }

        public void OnDeviceMove(ModeInputEventArgs e)
        {
            // 获取橡皮擦墨迹处理器
            IHighPrecisionEraserHandler eraserInkHandler = GetOrCreatorEraserInkHandler(e);

            // 继续擦除
            eraserInkHandler.ContinueEraser(GetEraserTouchEventArgs(new InputContext(e, InputInfo.Delta)));
        }

        public void OnDeviceUp(ModeInputEventArgs e)
        {
            // 获取橡皮擦墨迹处理器
            IHighPrecisionEraserHandler eraserInkHandler = GetOrCreatorEraserInkHandler(e);

            // 完成擦除
            eraserInkHandler.FinishEraser(GetEraserTouchEventArgs(new InputContext(e, InputInfo.Completed)));
        }

        /// <summary>
        /// Bundles an input event with its phase and lazily caches the first stylus point. Being a
        /// struct passed by value, the cache stays in whichever copy read it, so GetRotation and
        /// GetTouchSize each read the points from their own copy.
        /// </summary>
        protected struct InputContext
        {
            private readonly ModeInputEventArgs _modeInputEventArgs;
            private readonly InputInfo _inputInfo;
            private StylusPoint? _firstStylusPoint;

            public InputContext(ModeInputEventArgs modeInputEventArgs, InputInfo inputInfo)
            {
                // Assigning default initializes every field, which leaves the stylus point cache
                // empty until the first read.
                this = default;
                _modeInputEventArgs = modeInputEventArgs;
                _inputInfo = inputInfo;
            }

            public readonly ModeInputEventArgs ModeInputEventArgs => _modeInputEventArgs;

            public readonly InputInfo InputInfo => _inputInfo;

            public StylusPoint FirstStylusPoint
            {
                get
                {
                    StylusPoint value = _firstStylusPoint ?? ModeInputEventArgs.GetStylusPoints().FirstOrDefault();
                    _firstStylusPoint = value;
                    return value;
                }
            }
        }

        private void CurrentSlide_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // One standard wheel notch of 120 turns the eraser by 6 degrees.
            Rotation += e.Delta / 20.0;
        }

        protected enum InputInfo : short
        {
            Started = 0,
            Delta = 1,
            Completed = 2,
            Canceled = 3,
        }
    }

    /// <summary>
    /// 整合了整体擦除、圆形擦除和圆角矩形擦除的橡皮擦。
    ///
    /// 一般情况下使用小圆形橡皮擦，擦到大对象和手指会自动切换到大圆角矩形。
    /// </summary>
    public class LargeObjectOrFingerSensitiveEraserMode : HighPrecisionEraserMode, IEraserMode
    {
        public LargeObjectOrFingerSensitiveEraserMode(bool isElementInteractionEnabled = false) : base(new LargeObjectOrFingerSensitiveEraserModeOperation(), isElementInteractionEnabled)
        {
        }
    }

    /// <summary>
    /// 整合了整体擦除、圆形擦除和圆角矩形擦除的橡皮擦。
    ///
    /// 一般情况下使用小圆形橡皮擦，擦到大对象和手指会自动切换到大圆角矩形。
    /// </summary>
    public class LargeObjectOrFingerSensitiveEraserModeOperation : HighPrecisionEraserModeOperation
    {
        /// <summary>
        /// The handler type is chosen once per input id from its first stylus point: LargeObject
        /// and MissingProperties get the rounded rectangle and every other type gets the circle.
        /// Unlike the base method, it does not consult HighPrecisionEraserBoardSettings.
        /// </summary>
        protected override IHighPrecisionEraserHandler GetOrCreatorEraserInkHandler(ModeInputEventArgs e)
        {
            // 获取是否存在对应输入设备的橡皮擦的墨迹处理器缓存，如果有，则返回
            if (!EraserInkHandlerList.TryGetValue(e.Id, out var eraserInkHandler))
            {
                // 如果没有创建 HighPrecisionEraserInkHandler 那么需要根据笔尖属性来决定擦除橡皮擦的类型
                // 已经处理过的墨迹处理器所使用的橡皮擦类型仍然不变。
                HighPrecisionDoublePenInputType inputType = HighPrecisionInputHelper.GetDoublePenInputTypeByStylusPointForFlagFrogTouchFrame(e.GetStylusPoints().First());
                eraserInkHandler = inputType switch
                {
                    HighPrecisionDoublePenInputType.LargeObject => new CornerRadiusRectangleEraserHandler(e.Id, CurrentSlide, EraserSettings, GetBoard(), ErasingSynchronizer),
                    HighPrecisionDoublePenInputType.MissingProperties => new CornerRadiusRectangleEraserHandler(e.Id, CurrentSlide, EraserSettings, GetBoard(), ErasingSynchronizer),
                    _ => new CircleEraserHandler(e.Id, CurrentSlide, EraserSettings, GetBoard(), ErasingSynchronizer),
                };

                // 缓存该墨迹处理器
                EraserInkHandlerList[e.Id] = eraserInkHandler;
            }

            return eraserInkHandler;
        }
    }
}
