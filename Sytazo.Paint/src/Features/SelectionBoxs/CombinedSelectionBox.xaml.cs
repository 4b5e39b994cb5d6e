/*
 * Implements a selection frame around one or more board elements, with scale corners, a rotate
 * handle, a frame line, an optional rotation-origin marker and a translate cover that moves the
 * selection. Moving the selection can come from two input paths: device drags from a
 * DeviceInputDragTapSource, forwarded to an IModeDragOperation, and WPF touch manipulations,
 * forwarded to an ElementManipulationHandler. The nullable IsManipulationDoing flag is shared by
 * both paths, so only one of them can run at a time. Update recomputes which parts are shown from
 * the lock state and permitted transforms of SelectedElements. Loaded builds the adapter and hooks
 * manipulation, and Unloaded cancels whatever is in flight and unhooks it.
 */
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Controls;
using Sytazo.Paint.Framework.SelectionBoxs;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Features.Actions;
using Sytazo.Paint.Features.Transformation;
using Sytazo.Paint.Features.Transformation.Manipulation;
using Sytazo.Windows.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Sytazo.Paint.Features.SelectionBoxs
{
    /// <summary>
    /// CombinedSelectionBox.xaml 的交互逻辑
    /// </summary>
    [TemplatePart(Name = "PART_LeftTopCorner", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_RightTopCorner", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_LeftBottomCorner", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_RightBottomCorner", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_RotateCorner", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_TranslateCover", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_RotationLine", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_FrameLine", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_Adorner", Type = typeof(BoardUnitBox))]
    [TemplatePart(Name = "PART_Root", Type = typeof(FrameworkElement))]
    public partial class CombinedSelectionBox : SingleSelectionBoxBase, ICombinedSelectionBox
    {
        #region Field

        private const string ElementLeftTopCorner = "PART_LeftTopCorner";
        private const string ElementRightTopCorner = "PART_RightTopCorner";
        private const string ElementLeftBottomCorner = "PART_LeftBottomCorner";
        private const string ElementRightBottomCorner = "PART_RightBottomCorner";
        private const string ElementRotateCorner = "PART_RotateCorner";
        private const string ElementTranslateCover = "PART_TranslateCover";
        private const string ElementRotationLine = "PART_RotationLine";
        private const string ElementFrameLine = "PART_FrameLine";
        private const string ElementAdorner = "PART_Adorner";
        private const string ElementRoot = "PART_Root";

        /// <summary>
        /// Tests that decide whether the translate cover is shown: one selected element matching
        /// any of them is enough.
        /// </summary>
        private readonly IReadOnlyList<Func<Element, bool>> elementCoverPredicateList;
        private BoardSettingsProvider settingsProvider;
        private ElementManipulationHandler transformationAction;
        private MultElementManipulationAdapter elementManipulationAdapter;
        /// <summary>
        /// Rotation-origin marker, created on the first Update that allows changing the origin and
        /// kept afterwards.
        /// </summary>
        private Border changeOriginCorner;
        private DeviceInputDragTapSource dragTapSource;
        /// <summary>
        /// Receives the device drag events; its CurrentSlide is set on each load.
        /// </summary>
        private IModeDragOperation modeOperation;
        /// <summary>
        /// Shared input state: null means idle, false means a device drag is running through
        /// modeOperation, and true means a touch manipulation is running through
        /// transformationAction. Each start handler claims it only from null, which keeps the two
        /// paths exclusive.
        /// </summary>
        private bool? IsManipulationDoing;
        /// <summary>
        /// Element taken from the end of the selection when a drag starts; it is also the only
        /// hit-test target handed on with each drag event.
        /// </summary>
        private Element dragTarget;
        /// <summary>
        /// Most recent drag input, kept so that an unload during a drag can cancel it with real
        /// coordinates.
        /// </summary>
        private DeviceInputDragEventArgs lastDragArgs;
        /// <summary>
        /// Set on unload and cleared by ManipulationStarting, so a ManipulationStarted that arrives
        /// without a fresh Starting after a reload is cancelled.
        /// </summary>
        private bool IsInitialValueVoid;
        /// <summary>
        /// When false, the translate cover is never hooked for touch manipulation and only device
        /// drags move the selection.
        /// </summary>
        private readonly bool enableManipulation;

        /// <summary>
        /// 这个属性已经废弃，其使用的时机无法满足现有要求，可以先保留，但是其他的使用他的代码都应该被移除
        /// </summary>
        [Obsolete]
        bool CanTranslateCoverShown { get; set; } = true;
        /// <summary>
        /// True when any selected element is locked; it blocks both scaling and rotation in
        /// SetCornerState.
        /// </summary>
        bool IsFrameLocked { get; set; } = false;
        #endregion

        #region dependency property

        /// <summary>
        /// The default comes from static settings, but InitializeEvents overwrites it with the
        /// current board's settings at construction.
        /// </summary>
        public static readonly DependencyProperty RotateCornerBorderBrushProperty =
           DependencyProperty.Register(
               "RotateCornerBorderBrush",
               typeof(Brush),
               typeof(CombinedSelectionBox),
               new PropertyMetadata(CombinedSelectionBoxBoardSettings.DefaultCombinedSelectionBoxBorderBrush));

        public static readonly DependencyProperty RotateCornerBackgroundProperty =
           DependencyProperty.Register(
               "RotateCornerBackground",
               typeof(Brush),
               typeof(CombinedSelectionBox),
               new PropertyMetadata(CombinedSelectionBoxBoardSettings.DefaultCombinedSelectionBoxBackground));
        #endregion

        /// <summary>
        /// Computed by SetCornerState; Update(TransformParams) falls back to it when no rotate
        /// override is given.
        /// </summary>
        private bool CanRotate { get; set; } = false;

        private bool CanScale { get; set; } = false;

        #region Property

        /// <summary>
        /// 获取当前舞台
        /// 考虑可能有鉴黄板子，选择框只选中了鉴黄板子
        /// </summary>
        private Slide CurrentSlide => SelectedElements == null || SelectedElements.Count == 0 ?
            Slide.GetSlide(this) : Slide.GetSlide(SelectedElements.FirstOrDefault());

        /// <summary>
        /// 是否可以编辑：所有元素均未锁定
        /// </summary>
        public bool CanManipulate
        {
            // Returns false as soon as any selected element is locked; ManipulationStarted uses
            // this to refuse a touch manipulation.
            get
            {
                if (SelectedElements.All(x => !x.GetIsLocked()))
                {
                    return SelectedElements.All(x => x.GetCanClone()) ? SelectedElements.All(x => x.GetCanClone()) : true;
                }

                return false;
            }
        }
        public Brush RotateCornerBorderBrush
        {
            get => (Brush)GetValue(RotateCornerBorderBrushProperty);
            set => SetValue(RotateCornerBorderBrushProperty, value);
        }
        public Brush RotateCornerBackground
        {
            get => (Brush)GetValue(RotateCornerBackgroundProperty);
            set => SetValue(RotateCornerBackgroundProperty, value);
        }
        #endregion
        #region private
        private void CombinedSelectionBox_SelectedElementChanged(object sender, EventArgs e)
        {
            // Any change of selection recomputes corners, cover and origin marker.
            Update();
        }

        private void CombinedSelectionBox_Loaded(object sender, RoutedEventArgs e)
        {
            // The drag source and the adapter are bound to the slide of the current selection at
            // load time, so they must be rebuilt on each load.
            dragTapSource.Container = CurrentSlide;
            SetAdapter();
            OnLoadedForManupulation();
        }

        private void CombinedSelectionBox_Unloaded(object sender, RoutedEventArgs e)
        {
            OnUnloadedForManipulation();
        }

        private void SetCornerState(IList<Element> elements)
        {
            // Example: two elements, one locked, gives IsFrameLocked true, so CanScale and
            // CanRotate are both false whatever transforms are permitted.
            IsFrameLocked = GetFrameLockState(elements);
            PermittedTransforms permittedTransforms = elements.GetPermittedTransform();
            // Either of the two scale flags is enough; the same pattern applies to the rotate
            // flags below.
            CanScale = !IsFrameLocked && (permittedTransforms.HasFlag(PermittedTransforms.CornerScale) || permittedTransforms.HasFlag(PermittedTransforms.ScaleTransform));
            CanRotate = !IsFrameLocked && (permittedTransforms.HasFlag(PermittedTransforms.Rotate) || permittedTransforms.HasFlag(PermittedTransforms.RotateTransform));
        }

        private void SetElementEnabled()
        {
            SetElementScaleEnabled(CanScale);
            SetElemenRotateEnabled(CanRotate);
        }

        /// <summary>
        /// Allowed only when every element shows its rotation center; an empty list returns true.
        /// </summary>
        private bool CanChangeOrigin(IList<Element> elements)
        {
            foreach (var element in elements)
            {
                if (!element.RotationCenter.IsVisible)
                {
                    return false;
                }
            }

            return true;
        }

        private Border GetChangeRotateOriginCorner()
        {
            // With top-left alignment, a 15 by 15 box with a margin of -7.5 is centred on the
            // top-left point of its layout slot.
            var corner = new Border
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
                Background = BrushStyleCreator.GetOrCreate(BrushStyle.RotateOrigin),
                RenderTransformOrigin = new Point(0.5, 0.5),
                Height = 15,
                Width = 15,
                Margin = new Thickness(-7.5),
            };
            // Marks the border so the selection box behaviour treats it as the rotation-origin
            // handle.
            SelectionBoxBehavior.SetRenderBehavior(corner, TransformBehavior.ChangeRotateOrigin);
            return corner;
        }

        private void OnLoadedForManupulation()
        {
            // The slide is set before OnSwitchOn so the operation starts with the right stage.
            modeOperation.CurrentSlide = CurrentSlide;
            (modeOperation as IModePrepareOperation)?.OnSwitchOn();
            if (enableManipulation)
            {
                // Manipulation events are registered on every load and removed on every unload, so
                // handlers are never attached twice.
                RegisterTranslateCoverManupulation();
            }
        }

        private void OnUnloadedForManipulation()
        {
            // A drag that is still running when the box unloads is cancelled through modeOperation
            // with its last known input, and the flag is reset.
            if (IsManipulationDoing == false && dragTarget != null && lastDragArgs != null)
            {
                // The flag is reset before the cancel is forwarded, so drag events that arrive
                // afterwards are ignored by the guards in OnDragDelta and OnDragCompleted.
                IsManipulationDoing = null;
                if (lastDragArgs.Type == DeviceType.Touch)
                {
                    // A touch drag cleared the cover cursor when it started; it is put back here
                    // because OnDragCompleted will not run.
                    PART_TranslateCover.Cursor = this.settingsProvider.Board.GetSettings<CursorBoardSettings>().DragableCursor;
                }

                modeOperation.OnDragCanceled(CreateDeliveringArgs(lastDragArgs));
                dragTarget = null;
                lastDragArgs = null;
            }

            (modeOperation as IModePrepareOperation)?.OnSwitchOff();
            if (enableManipulation)
            {
                UnregisterTranslateCoverManupulation();
                // Clears the local value so the property falls back to its default instead of
                // staying false.
                PART_TranslateCover.ClearValue(UIElement.IsManipulationEnabledProperty);
                IsInitialValueVoid = true;
                // A manipulation that is still running when the box unloads is cancelled
                // through transformationAction, and the flag is reset. This lets the next load
                // start from the idle state.
                if (IsManipulationDoing == true)
                {
                    transformationAction.OnManipulationCanceled();
                    IsManipulationDoing = null;
                }
            }
        }

        private void OnDragStarted(object sender, DeviceInputDragEventArgs e)
        {
            // The last selected element becomes the target; an empty selection means no drag at
            // all.
            dragTarget = SelectedElements.LastOrDefault();
            if (dragTarget == null)
            {
                return;
            }

            // A drag can start only from idle. If a touch manipulation or another drag already
            // holds the flag, this one is ignored, and later delta and completed events are
            // dropped as well.
            if (!IsManipulationDoing.HasValue)
            {
                IsManipulationDoing = false;
                lastDragArgs = e;
            }
            else
            {
                return;
            }

            if (e.Type == DeviceType.Touch)
            {
                // During a touch drag the cover shows no cursor of its own; the cursor is restored
                // on completion or unload.
                PART_TranslateCover.ClearValue(FrameworkElement.CursorProperty);
            }

            modeOperation.OnDragStarted(CreateDeliveringArgs(e));
        }

        private void OnDragDelta(object sender, DeviceInputDragEventArgs e)
        {
            // Ignores deltas unless this box owns a running device drag.
            if (IsManipulationDoing != false || dragTarget == null)
            {
                return;
            }

            // Keeps the latest input so that an unload can cancel with the last known position.
            lastDragArgs = e;
            modeOperation.OnDragDelta(CreateDeliveringArgs(e));
        }

        private void OnDragCompleted(object sender, DeviceInputDragEventArgs e)
        {
            if (IsManipulationDoing != false || dragTarget == null)
            {
                return;
            }

            // Released before forwarding, so a touch manipulation may start as soon as the drag
            // ends.
            IsManipulationDoing = null;
            if (e.Type == DeviceType.Touch)
            {
                // The cursor is restored at Loaded priority, after the current touch input has
                // been handled, instead of immediately.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    PART_TranslateCover.Cursor = this.settingsProvider.Board.GetSettings<CursorBoardSettings>().DragableCursor;
                }), DispatcherPriority.Loaded);
            }

            modeOperation.OnDragCompleted(CreateDeliveringArgs(e));
            dragTarget = null;
            lastDragArgs = null;
        }

        private ModeInputDragEventArgs CreateDeliveringArgs(DeviceInputDragEventArgs e)
        {
            var result = ModeInputDragEventArgs.FromDeviceInput(e, e.OriginPosition, e.Position, e.OffsetToOrigin, e.OffsetToLast, e.Type);
            // Hit testing is limited to the drag target taken when the drag started. OnDragStarted
            // returns early on an empty selection, so the target is set whenever this is called.
            result.HitTestProvider = new SpecifiedModeHitTestProvider(dragTarget);
            return result;
        }

        private void InitializeEvents(IModeDragOperation modeDragOperation)
        {
            // Must run before SetCursorSensor, which reads settingsProvider.
            modeOperation = modeDragOperation;
            settingsProvider = BoardSettingsProvider.Current;
            // The drag starts only after the pointer moves farther than the board's drag
            // tolerance.
            dragTapSource = new DeviceInputDragTapSource(PART_TranslateCover, settingsProvider.ThresholdBoardSettings.DragTolerance, false);
            dragTapSource.Attach(OnDragStarted, OnDragDelta, OnDragCompleted);
            // These handlers are attached once in the constructor, while the manipulation handlers
            // are attached per load.
            IsVisibleChanged += CombineSelectionBox_IsVisibleChanged;
            SelectedElementChanged += CombinedSelectionBox_SelectedElementChanged;
            Loaded += CombinedSelectionBox_Loaded;
            Unloaded += CombinedSelectionBox_Unloaded;
            var boxSettings = settingsProvider.GetSettings<CombinedSelectionBoxBoardSettings>();
            RotateCornerBorderBrush = boxSettings.BorderBrush;
            RotateCornerBackground = boxSettings.Background;
        }

        private void SetTranslateCoverEnabled()
        {
            // Example: with the default empty predicate list and no stylus, the cover is hidden;
            // with a current stylus and two selected elements it is shown, but with one element it
            // is not.
            bool isEnabled = SelectedElements.Any(x => elementCoverPredicateList.Any(func => func(x))) ||
                (Stylus.CurrentStylusDevice != null && SelectedElements.Count != 1);
            SetTranslateCoverEnabled(isEnabled);
        }

        private void CombineSelectionBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // Visibility can change while the stylus state changes, so the cover is recomputed
                // whenever the box becomes visible.
                SetTranslateCoverEnabled();
                return;
            }

            Slide slide = this.CurrentSlide;
        }

        private void Operator_SelectionUpdated(object sender, EventArgs e)
        {
            // Applies the Locked or Normal frame state first, then recomputes the cover.
            FrameLock();
            SetTranslateCoverEnabled();
        }

        private bool GetFrameLockState(IList<Element> elements)
        {
            // Uses Any, while FrameLock uses All: one locked element hides the corners, but the
            // frame line turns Locked only when every element is locked.
            return elements.Any(x => x.GetIsLocked());
        }

        private void FrameLock()
        {
            // An empty or null selection leaves the frame state unchanged.
            if (SelectedElements == null || SelectedElements.Count == 0)
                return;
            if (SelectedElements.All(element => element.GetIsLocked()))
                SetFrameLock(true);
            else
                SetFrameLock(false);
        }

        public void SetFrameLineDotted(bool isDotted)
        {
            if (isDotted)
            {
                // Dash and gap lengths in a StrokeDashArray are measured in stroke thicknesses.
                PART_FrameLine.StrokeDashArray = new DoubleCollection { 4, 4 };
            }
            else
            {
                PART_FrameLine.StrokeDashArray = null;
            }

        }

        private void SetCursorSensor()
        {
            // The board's cursor settings are read on each call instead of being cached.
            PART_TranslateCover.Cursor = this.settingsProvider.Board.GetSettings<CursorBoardSettings>().DragableCursor;
            PART_RotateCorner.Cursor = this.settingsProvider.Board.GetSettings<CursorBoardSettings>().RotateCursor;
            // Each corner is given its own fixed angle, 90 degrees apart from its neighbours, for
            // the cursor sensor.
            ScaleCornerRotationCursorSensor.SetAngle(PART_LeftTopCorner, new ScaleCornerRotationCursorSensor(315));
            ScaleCornerRotationCursorSensor.SetAngle(PART_LeftBottomCorner, new ScaleCornerRotationCursorSensor(225));
            ScaleCornerRotationCursorSensor.SetAngle(PART_RightBottomCorner, new ScaleCornerRotationCursorSensor(135));
            ScaleCornerRotationCursorSensor.SetAngle(PART_RightTopCorner, new ScaleCornerRotationCursorSensor(45));
        }

        private void SetRenderBehavior()
        {
            // Tags each handle with the transform it drives; ResetRenderBehavior removes these
            // tags from a locked frame.
            SelectionBoxBehavior.SetRenderBehavior(PART_LeftTopCorner, TransformBehavior.ScaleTopLeft);
            SelectionBoxBehavior.SetRenderBehavior(PART_LeftBottomCorner, TransformBehavior.ScaleBottomLeft);
            SelectionBoxBehavior.SetRenderBehavior(PART_RightBottomCorner, TransformBehavior.ScaleBottomRight);
            SelectionBoxBehavior.SetRenderBehavior(PART_RightTopCorner, TransformBehavior.ScaleTopRight);
            SelectionBoxBehavior.SetRenderBehavior(PART_RotateCorner, TransformBehavior.Rotate);
        }

        private void ResetRenderBehavior()
        {
            PART_LeftTopCorner.ClearValue(SelectionBoxBehavior.RenderBehaviorProperty);
            PART_LeftBottomCorner.ClearValue(SelectionBoxBehavior.RenderBehaviorProperty);
            PART_RightBottomCorner.ClearValue(SelectionBoxBehavior.RenderBehaviorProperty);
            PART_RightTopCorner.ClearValue(SelectionBoxBehavior.RenderBehaviorProperty);
            PART_RotateCorner.ClearValue(SelectionBoxBehavior.RenderBehaviorProperty);
        }

        private void SetAdapter()
        {
            // The adapter holds a snapshot of the selection taken at load time, not a live view of
            // SelectedElements.
            elementManipulationAdapter = new MultElementManipulationAdapter(this.SelectedElements.ToArray());

            // The slide is read through a lambda, so the handler sees the slide current at each
            // call, and it always gets this box's adapter whatever the sender.
            transformationAction = new ElementManipulationHandler(() => this.CurrentSlide, sender => this.elementManipulationAdapter);
            SelectionBoxTransformAction.SetAdapter(this, this.elementManipulationAdapter);
            SelectionBoxTransformAction.SetAdapter(this.PART_Adorner, this.elementManipulationAdapter);
            // Every child of PART_Root except the translate cover gets the adapter; cover input
            // goes through transformationAction and the drag source instead.
            foreach (var child in this.PART_Root.Children)
            {
                if (child != this.PART_TranslateCover)
                {
#pragma warning disable CS0618
                    SelectionBoxTransformAction.SetAdapter(child as DependencyObject, this.elementManipulationAdapter);
#pragma warning restore CS0618
                }
            }
        }

        private void CheckTemplateElement(string name, FrameworkElement element)
        {
            if (element == null)
            {
                // Throws during construction, so a template without a required part fails at once
                // instead of on first use.
                throw new ArgumentNullException(name, $"缺少对元素{name}的定义或元素{name}类型与内置定义类型{nameof(FrameworkElement)}不匹配");
            }
        }

        private void CheckTemplateElement()
        {
            CheckTemplateElement("PART_Adorner", PART_Adorner);
            CheckTemplateElement("PART_FrameLine", PART_FrameLine);
            CheckTemplateElement("PART_LeftBottomCorner", PART_LeftBottomCorner);
            CheckTemplateElement("PART_LeftTopCorner", PART_LeftTopCorner);
            CheckTemplateElement("PART_RightBottomCorner", PART_RightBottomCorner);
            CheckTemplateElement("PART_RightTopCorner", PART_RightTopCorner);
            CheckTemplateElement("PART_Root", PART_Root);
            CheckTemplateElement("PART_RotateCorner", PART_RotateCorner);
            CheckTemplateElement("PART_RotationLine", PART_RotationLine);
            CheckTemplateElement("PART_TranslateCover", PART_TranslateCover);
        }

        private void SetElementScaleEnabled(bool? isEnabled)
        {
            this.PART_LeftTopCorner.Visibility = ToVisibility(isEnabled);
            this.PART_RightTopCorner.Visibility = ToVisibility(isEnabled);
            this.PART_RightBottomCorner.Visibility = ToVisibility(isEnabled);
            this.PART_LeftBottomCorner.Visibility = ToVisibility(isEnabled);
            // 这里只是设置选区样式的corner 边框线不在这里设置了 这样会导致不论选区是否为可缩放设置 边框线都会被显示
            SetFrameLineVisibility(true);
        }

        /// <summary>
        /// Null gives Hidden, which keeps the layout space; false gives Collapsed, which removes
        /// it.
        /// </summary>
        private static Visibility ToVisibility(bool? isEnabled)
        {
            if (isEnabled == null)
            {
                return Visibility.Hidden;
            }

            return isEnabled.Value ? Visibility.Visible : Visibility.Collapsed;
        }

        private void SetElemenRotateEnabled(bool? isEnabled)
        {
            PART_RotateCorner.Visibility = ToVisibility(isEnabled);
            PART_RotationLine.Visibility = ToVisibility(isEnabled);
        }

        private void SetFrameLock(bool isLocked)
        {
            if (isLocked)
            {
                // Render behaviours change only if the visual state switch succeeds;
                // GoToElementState returns false when the frame line defines no such state.
                if (VisualStateManager.GoToElementState(this.PART_FrameLine, "Locked",true))
                {
                    ResetRenderBehavior();
                }

            }
            else
            {
                if (VisualStateManager.GoToElementState(this.PART_FrameLine, "Normal",true))
                {
                    SetRenderBehavior();
                }

            }
        }

        private void SetTranslateCoverEnabled(bool isEnabled)
        {
            PART_TranslateCover.Visibility = ToVisibility(isEnabled);
        }

        #endregion

        #region dependency  translate cover 手势操作

        private void RegisterTranslateCoverManupulation()
        {
            // IsManipulationEnabled is set after the handlers are attached so that no manipulation
            // begins unhandled.
            PART_TranslateCover.ManipulationStarting += PART_TranslateCover_ManipulationStarting;
            PART_TranslateCover.ManipulationStarted += PART_TranslateCover_ManipulationStarted;
            PART_TranslateCover.ManipulationBoundaryFeedback += PART_TranslateCover_ManipulationBoundaryFeedback;
            PART_TranslateCover.ManipulationDelta += PART_TranslateCover_ManipulationDelta;
            PART_TranslateCover.ManipulationInertiaStarting += PART_TranslateCover_ManipulationInertiaStarting;
            PART_TranslateCover.ManipulationCompleted += PART_TranslateCover_ManipulationCompleted;
            PART_TranslateCover.IsManipulationEnabled = true;
        }

        private void UnregisterTranslateCoverManupulation()
        {
            PART_TranslateCover.ManipulationStarting -= PART_TranslateCover_ManipulationStarting;
            PART_TranslateCover.ManipulationStarted -= PART_TranslateCover_ManipulationStarted;
            PART_TranslateCover.ManipulationBoundaryFeedback -= PART_TranslateCover_ManipulationBoundaryFeedback;
            PART_TranslateCover.ManipulationDelta -= PART_TranslateCover_ManipulationDelta;
            PART_TranslateCover.ManipulationInertiaStarting -= PART_TranslateCover_ManipulationInertiaStarting;
            PART_TranslateCover.ManipulationCompleted -= PART_TranslateCover_ManipulationCompleted;
            PART_TranslateCover.IsManipulationEnabled = false;
        }

        private void PART_TranslateCover_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // Only a touch manipulation that this box started is forwarded; the flag is released
            // before forwarding so a new input can start.
            if (IsManipulationDoing != true) { return; }
            IsManipulationDoing = null;
            transformationAction.OnManipulationCompleted(sender, e);
        }

        private void PART_TranslateCover_ManipulationInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e)
        {
            // These forwarders drop events from cancelled manipulations and from any manipulation
            // that runs while a device drag is active.
            if (IsManipulationDoing != true) { return; }
            transformationAction.OnManipulationInertiaStarting(sender, e);
        }

        private void PART_TranslateCover_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            if (IsManipulationDoing != true) { return; }
            transformationAction.OnManipulationDelta(sender, e);
        }

        private void PART_TranslateCover_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            if (IsManipulationDoing != true) { return; }
            transformationAction.OnManipulationBoundaryFeedback(sender, e);
        }

        private void PART_TranslateCover_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            // Cancels a start that follows an unload without a new ManipulationStarting.
            if (IsInitialValueVoid)
            {
                e.Cancel();
                return;
            }

            // A manipulation is accepted only from idle and only while no selected element is
            // locked; otherwise it is cancelled without touching the flag.
            if (!IsManipulationDoing.HasValue)
            {
                if (!CanManipulate)
                {
                    e.Cancel();
                    return;
                }
                IsManipulationDoing = true;
                transformationAction.OnManipulationStarted(sender, e);
            }
            else
            {
                e.Cancel();
            }
        }

        private void PART_TranslateCover_ManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            // Clears the unload marker, because a real manipulation sequence has begun.
            IsInitialValueVoid = false;
            // A running device drag wins: the touch manipulation is cancelled before it can claim
            // the flag.
            if (IsManipulationDoing == false)
            {
                e.Cancel();
                return;
            }
            transformationAction.OnManipulationStarting(sender, e);
        }
        #endregion

        #region public 

        /// <summary>
        /// Defaults: no cover predicates, a DisplayDragElementModeOperation and touch manipulation
        /// enabled.
        /// </summary>
        public CombinedSelectionBox() : this(new Func<Element, bool>[0], new DisplayDragElementModeOperation(false), true)
        {

        }
        
        public CombinedSelectionBox(IReadOnlyList<Func<Element, bool>> elementCoverPredicateList):this(elementCoverPredicateList, new DisplayDragElementModeOperation(false), true)
        {
        }

        public CombinedSelectionBox(
            IReadOnlyList<Func<Element, bool>> elementCoverPredicateList,
            IModeDragOperation modeDragOperation,
            bool enableManipulation)
        {
            // InitializeComponent must come first, because every later step reads the PART_ fields
            // it fills.
            this.InitializeComponent();
            CheckTemplateElement();
            InitializeEvents(modeDragOperation);
            SetCursorSensor();
            SetRenderBehavior();
            // Copied into a new list, so later changes to the caller's list do not affect this
            // box.
            this.elementCoverPredicateList = elementCoverPredicateList.ToList();
            this.enableManipulation = enableManipulation;
        }

        /// <summary>
        /// 确认选区框是否可编辑
        /// </summary>
        public void SetVisible(bool isVisible)
        {
            // Hiding sets every part to Collapsed; showing also calls Update, which hides the
            // parts that the current permissions do not allow.
            SetElementScaleEnabled(isVisible);
            SetElemenRotateEnabled(isVisible);
            PART_FrameLine.Visibility = ToVisibility(isVisible);
            PART_TranslateCover.Visibility = ToVisibility(isVisible);
            if (isVisible)
            {
                Update();
            }
        }

        public void Update(TransformParams transformParams)
        {
            if (transformParams == null)
                throw new ArgumentNullException(nameof(transformParams));
            // Each nullable override replaces the computed state when it has a value; otherwise
            // the value from the last SetCornerState is used.
            if (!transformParams.CanRotate.HasValue)
                SetElemenRotateEnabled(CanRotate);
            else
                SetElemenRotateEnabled(transformParams.CanRotate.Value);
            if (!transformParams.CanScale.HasValue)
                SetElementScaleEnabled(CanScale);
            else
                SetElementScaleEnabled(transformParams.CanScale.Value);
            if (transformParams.CanManupulation.HasValue)
                SetTranslateCoverEnabled(transformParams.CanManupulation.Value);
            else
                SetTranslateCoverEnabled();
            // This must follow the scale step, because SetElementScaleEnabled always makes the
            // frame line visible and would override an explicit hide.
            if (transformParams.CanDisplayFrameLine.HasValue)
                SetFrameLineVisibility(transformParams.CanDisplayFrameLine.Value);
            else
                SetFrameLineVisibility(true);

            // Without an override the line returns to solid, so a dotted style does not carry over
            // between calls.
            if (transformParams.IsFrameLineDotted.HasValue)
                SetFrameLineDotted(transformParams.IsFrameLineDotted.Value);
            else
                SetFrameLineDotted(false);


            OnSelectionUpdated();
        }
        private void SetFrameLineVisibility(bool enabled)
        {
            PART_FrameLine.Visibility = ToVisibility(enabled);
        }

        public void Update()
        {
            // The corner state is computed before SetElementEnabled reads CanScale and CanRotate.
            SetCornerState(SelectedElements);
            SetElementEnabled();
            SetTranslateCoverEnabled();
            // Example: if any element hides its rotation center, the marker is collapsed but kept
            // for later reuse; if all show it, the marker is created once and made visible.
            if (CanChangeOrigin(SelectedElements))
            {
                if (changeOriginCorner == null)
                {
                    changeOriginCorner = GetChangeRotateOriginCorner();
                    // The marker is added as a direct child of the box, not of PART_Root, so
                    // SetAdapter does not give it the adapter.
                    this.Children.Add(changeOriginCorner);
                }
                changeOriginCorner.Visibility = Visibility.Visible;
            }
            else
            {
                if (changeOriginCorner != null)
                {
                    changeOriginCorner.Visibility = Visibility.Collapsed;
                }
            }
            OnSelectionUpdated();
        }

        #endregion

    }
}
