/*
 * Keeps a selection frame in step with the selected board elements. The frame has four scale
 * corners, a rotate handle with its line, a frame line, a translate cover and an optional
 * rotation-origin marker, and their visibility is recomputed from the selection's lock state and
 * permitted transforms on each selection change or Update call. Input on the translate cover
 * follows two paths that share the isManipulating field: drag gestures from a
 * DeviceInputDragTapSource go to an IModeDragOperation, and raw stylus events go to an
 * ElementManipulationOnStylusHandler. isManipulating is null when idle, false while a drag is
 * being forwarded and true while the stylus handler holds the input, so neither path starts while
 * the other holds it. Loaded builds the manipulation adapter from the current selection and, when
 * manipulation is enabled, registers the stylus handlers; Unloaded cancels whatever is still
 * running and detaches them.
 */
using Sytazo.Paint.Features.Actions;
using Sytazo.Paint.Features.Transformation.Manipulation;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Controls;
using Sytazo.Paint.Framework.SelectionBoxs;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Features.Transformation;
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
    [TemplatePart(Name = PART_LEFT_TO_PART_Name, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = PART_RIGHT_TO_PART_NAME, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = PART_LEFT_BOTTON_PART_NAME, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = PART_RIGHT_BOTTON_PART_NAME, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = PART_ROTATION_CORNER_PART_NAME, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = PART_TRANSLATE_COVER_PART_NAME, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = PART_ROTATION_POINTER_LINE_PART_NAME, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = PART_FRAME_LINE_PART_NAME, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = PART_ADORNER_NAME, Type = typeof(BoardUnitBox))]
    [TemplatePart(Name = PART_ROOT_NAME, Type = typeof(FrameworkElement))]
    public partial class CombinedSelectionBoxOnStylus : SingleSelectionBoxBase, ICombinedSelectionBox
    {
        /// <summary>
        /// Names of the template parts listed in the TemplatePart attributes; the matching PART_
        /// fields are checked for null by CheckTemplateElement right after InitializeComponent.
        /// </summary>
        const string PART_LEFT_TO_PART_Name = "PART_LeftTopCorner";
        const string PART_RIGHT_TO_PART_NAME = "PART_RightTopCorner";
        const string PART_LEFT_BOTTON_PART_NAME = "PART_LeftBottomCorner";
        const string PART_RIGHT_BOTTON_PART_NAME = "PART_RightBottomCorner";
        const string PART_ROTATION_CORNER_PART_NAME = "PART_RotateCorner";
        const string PART_TRANSLATE_COVER_PART_NAME = "PART_TranslateCover";
        const string PART_ROTATION_POINTER_LINE_PART_NAME = "PART_RotationLine";
        const string PART_FRAME_LINE_PART_NAME = "PART_FrameLine";
        const string PART_ADORNER_NAME = "PART_Adorner";
        const string PART_ROOT_NAME = "PART_Root";

        /// <summary>
        /// Taken from BoardSettingsProvider.Current once in InitializeEvents; it supplies the drag
        /// tolerance and the cursors for the cover and the rotate handle.
        /// </summary>
        BoardSettingsProvider currentSettings;
        /// <summary>
        /// Created anew in SetAdapter on each load; it receives the cover's stylus events while
        /// isManipulating is true.
        /// </summary>
        ElementManipulationOnStylusHandler onStylusHandler;
        /// <summary>
        /// Built from a snapshot of SelectedElements at load time and shared by this box, the
        /// adorner and every root child other than the translate cover.
        /// </summary>
        MultElementManipulationAdapter manipulationAdapter;
        /// <summary>
        /// Rotation-origin marker, created by Update the first time CanChangeOrigin returns true
        /// and afterwards only shown or collapsed.
        /// </summary>
        Border changeOriginCorner;
        /// <summary>
        /// Listens on the translate cover with the board's drag tolerance and reports drag start,
        /// delta and completion to the three handlers below.
        /// </summary>
        private DeviceInputDragTapSource dragTapSource;
        /// <summary>
        /// Receives every forwarded drag; when it also implements IModePrepareOperation it is
        /// switched on at load and off at unload.
        /// </summary>
        private IModeDragOperation modeDragOperation;
        /// <summary>
        /// Three-state ownership flag shared by both input paths: null is idle, false means a drag
        /// is being forwarded to modeDragOperation, true means onStylusHandler holds the input.
        /// </summary>
        private bool? isManipulating=default;
        /// <summary>
        /// Last selected element at drag start; each forwarded event hit-tests against it, and it
        /// is cleared when the drag completes or is cancelled.
        /// </summary>
        private Element manipulatedElement; 
        /// <summary>
        /// Latest drag event seen, kept so that unloading can cancel an unfinished drag with real
        /// position data.
        /// </summary>
        private DeviceInputDragEventArgs lastDragArgs;
        /// <summary>
        /// When false no stylus handlers are registered and the pointer-id filter in the drag
        /// handlers is skipped.
        /// </summary>
        private readonly bool enableManipulation;

        /// <summary>
        /// Predicates that force the translate cover to show when any selected element matches one
        /// of them.
        /// </summary>
        private readonly IReadOnlyList<Func<Element, bool>> elementCoverPredicateList;

        #region [构造函数相关]
        /// <summary>
        /// Uses an empty predicate list and a DisplayDragElementModeOperation built with false;
        /// manipulation stays enabled through the default argument.
        /// </summary>
        public CombinedSelectionBoxOnStylus() : this(new List<Func<Element, bool>>(), new DisplayDragElementModeOperation(false))
        {   

        }
      
        public CombinedSelectionBoxOnStylus(IReadOnlyList<Func<Element, bool>> elementCoverPredicateList) :
            this(elementCoverPredicateList, new DisplayDragElementModeOperation(false))
        {
        }

        public CombinedSelectionBoxOnStylus(IReadOnlyList<Func<Element, bool>> elementCoverPredicateList,
            IModeDragOperation modeDragOperation, bool enableManipulation=true)
        {
            // InitializeComponent has to run first because it assigns the PART_ fields every later
            // step reads; CheckTemplateElement then throws ArgumentNullException for a missing
            // part before any handler is attached.
            InitializeComponent();
            CheckTemplateElement();
            // InitializeEvents fills currentSettings, which SetCursorSensor reads on the next
            // line, so these two calls cannot swap.
            InitializeEvents(modeDragOperation);
            SetCursorSensor();
            SetRenderBehavior();
            // ToList copies the caller's list, so later changes to that list do not reach this
            // box.
            this.elementCoverPredicateList = elementCoverPredicateList.ToList();
            this.enableManipulation = enableManipulation;
        }



        #endregion

        #region [事件处理]
        /// <summary>
        ///     获取选中事件发生时间
        /// </summary>
        /// <param name="sender">CombinedSelectionBox</param>
        /// <param name="e">事件状态</param>
        private void CombinedSelectionBox_SelectedElementChanged(object sender, EventArgs e)
        {
            //每次调用选中事件，都把六个小方块的状态响应，重新更新一遍，每次隐藏肯定后面是合并到update中，但是每次清空指针会带来性能损失
            //但是如果选中对象不取消，方向盘指针就不会删除了
            Update();
        }

        /// <summary>
        ///     每次加载方向盘后，更新所有内容，解决重新显示后方向盘不正确的问题
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CombinedSelectionBox_Loaded(object sender, RoutedEventArgs e)
        {
            // On every load the drag source is pointed at the slide holding the selection, or at
            // this box's slide when nothing is selected.
            dragTapSource.Container = CurrentSlide;
            // SetAdapter runs before OnLoadedForManupulation so that onStylusHandler exists before
            // the stylus handlers are registered.
            SetAdapter();
            OnLoadedForManupulation();
         
        }

        private void CombinedSelectionBox_Unloaded(object sender, RoutedEventArgs e)
        {
            OnUnloadedForManipulation();
        }


        /// <summary>
        ///     动态更新几个部件的状态属性，如光标提示，锁定情况下不允许进行动态缩放
        /// </summary>
        /// <param name="elements"></param>
        private void SetCornerState(IList<Element> elements)
        {
            // Any locked element disables both scaling and rotation here, while FrameLock switches
            // the frame's visual state only when all elements are locked.
            IsFrameLocked = GetFrameLockState(elements);
            PermittedTransforms transform = elements.GetPermittedTransform();
            // Scaling is allowed by either scale flag. Rotating is allowed by Rotate or
            // RotateTransform.
            CanScale = !IsFrameLocked && (transform.HasFlag(PermittedTransforms.CornerScale) ||
                                             transform.HasFlag(PermittedTransforms.ScaleTransform));
            // Example: with no element locked and only RotateTransform permitted, CanRotate
            // becomes true and CanScale false, so SetElementEnabled shows the rotate handle and
            // collapses the four corners.
            CanRotate = !IsFrameLocked && (transform.HasFlag(PermittedTransforms.Rotate) ||
                                              transform.HasFlag(PermittedTransforms.RotateTransform));
        }

        private void SetElementEnabled()
        {
            // Both values are the ones cached by the last SetCornerState call, so SetCornerState
            // has to run before this method.
            SetElementScaleEnabled(CanScale);
            SetElemenRotateEnabled(CanRotate);
        }

        private bool CanChangeOrigin(IList<Element> elements)
        {
            foreach (Element element in elements)
            {
                // One element with a hidden rotation center is enough to return false; an empty
                // list returns true.
                if (!element.RotationCenter.IsVisible)
                {
                    return false;
                }
            }

            return true;
        }

        private Border GetChangeRotateOriginCorner()
        {
            Border changeRotateOriginCorner = new Border();
            changeRotateOriginCorner.HorizontalAlignment = HorizontalAlignment.Left;
            changeRotateOriginCorner.VerticalAlignment = VerticalAlignment.Top;
            changeRotateOriginCorner.Background = BrushStyleCreator.GetOrCreate(BrushStyle.RotateOrigin);
            // A centred render transform origin makes any transform on the marker pivot on its
            // middle.
            changeRotateOriginCorner.RenderTransformOrigin = new Point(0.5, 0.5);
            changeRotateOriginCorner.Height = 15;
            changeRotateOriginCorner.Width = 15;
            // The left and top margins of minus half the 15-unit size move the marker's centre
            // onto its top-left anchor point.
            changeRotateOriginCorner.Margin = new Thickness(-7.5, -7.5, -7.5, -7.5);
            // Tags the marker with the ChangeRotateOrigin behaviour, the same way
            // SetRenderBehavior tags the corners and rotate handle.
            SelectionBoxBehavior.SetRenderBehavior(changeRotateOriginCorner, TransformBehavior.ChangeRotateOrigin);
            return changeRotateOriginCorner;
        }
        #endregion

#region [属性设置]

        private bool IsFrameLocked { get;  set; }
      
        /// <summary>
        /// CanRotate and CanScale are cached by SetCornerState and reused by
        /// Update(TransformParams) when a parameter leaves rotation or scale unset.
        /// </summary>
        private bool CanRotate { get;  set; }
       
        private bool CanScale { get;  set; }
        
        /// <summary>
        /// 选中元素所在的容器。
        /// </summary>
        private Slide CurrentSlide
        {
            get
            {
                // 如果选中区域选中的元素为null或者为0
                if (SelectedElements == null || SelectedElements.Count == 0)
                {
                    // With nothing selected, the slide is looked up from this box itself.
                    return Slide.GetSlide(this);
                }

                // Otherwise only the first selected element is consulted for the slide.
                return Slide.GetSlide(SelectedElements.FirstOrDefault());
            }
        }

        /// <summary>
        /// 能否进行平移，旋转，缩放操作
        /// </summary>
        public bool CanManipulate
        {
            get
            {
                // A single locked element blocks stylus manipulation; an empty selection counts as
                // unlocked because All returns true on no elements.
                bool isUnlocked = SelectedElements.All(x => !x.GetIsLocked());
                return isUnlocked &&
                       (!SelectedElements.All(x => x.GetCanClone())
                        || SelectedElements.All(x => x.GetCanClone()));
            }
        }

        #endregion

        #region [private]

        private void OnLoadedForManupulation()
        {
            // Refreshed on every load so the drag operation follows the slide of the current
            // selection.
            modeDragOperation.CurrentSlide = CurrentSlide;
            (modeDragOperation as IModePrepareOperation)?.OnSwitchOn();
            if (enableManipulation)
            {
                // Without manipulation the cover is driven by drag events alone.
                RegisterTranslateCoverManupulation();
            }
        }
        private void OnUnloadedForManipulation()
        {
            // A drag that is still running when the box unloads is cancelled with its last input.
            if (isManipulating == false && manipulatedElement != null && lastDragArgs != null)
            {
                // The state is reset before the operation is notified, in the same order as
                // OnDragCompleted.
                isManipulating = null;
                // Only mouse drags cleared the cover's cursor in OnDragStarted, so only they need
                // the draggable cursor put back.
                if (lastDragArgs.Type == DeviceType.Mouse)
                    PART_TranslateCover.Cursor = currentSettings.Board.GetSettings<CursorBoardSettings>().DragableCursor;
                // The cancellation carries the last recorded position and still hit-tests against
                // manipulatedElement, which is cleared only afterwards.
                modeDragOperation.OnDragCanceled(CreateDeliveringArgs(lastDragArgs));
                manipulatedElement = null;
                lastDragArgs = null;
            }

            (modeDragOperation as IModePrepareOperation)?.OnSwitchOff();
            if (enableManipulation)
            {
                UnregisterTranslateCoverManupulation();
                PART_TranslateCover.ClearValue(IsManipulationEnabledProperty);
                if (isManipulating == true)
                {
                    // A stylus manipulation that never reached StylusLeave is cancelled here and
                    // the state returned to idle, so the next load starts from idle.
                    onStylusHandler.OnManipulationCanceled();
                    isManipulating = null;
                }
            }

        }


        private void OnDragStarted(object sender, DeviceInputDragEventArgs e)
        {
            // With manipulation enabled only events with id -1 pass; with it disabled the check is
            // skipped, so drags from any pointer id reach the operation.
            if (e.Id != -1&& enableManipulation) //只以唯一指针为一个单位。
            {
                return;
            }

            // The last selected element becomes the hit-test target for the whole drag; with
            // nothing selected no drag starts and no state changes.
            manipulatedElement = SelectedElements.LastOrDefault();
            if (manipulatedElement == null)
            {
                return;
            }
            // A drag starts only from idle: if the stylus holds the input (true) or a drag is
            // already running (false), the event is dropped.
            if (!isManipulating.HasValue)
            {
                // 未进行平移， 则设置平移状态为false ,继续后续操作
                isManipulating = false;
                // Recording the start event lets unloading cancel the drag even when no delta has
                // arrived.
                lastDragArgs = e;
            }
            else
            {
                //否则，表示不是平移状态
                return;
            }
            


            if (e.Type == DeviceType.Mouse)
            {
                // Removes the cover's local cursor for the length of a mouse drag; completion or
                // unloading restores the draggable cursor.
                PART_TranslateCover.ClearValue(CursorProperty);
            }
            modeDragOperation.OnDragStarted(CreateDeliveringArgs(e));
        }

        private void OnDragDelta(object sender, DeviceInputDragEventArgs e)
        {
            if (e.Id != -1 && enableManipulation) //只以唯一指针为一个单位。
            {
                return;
            }
            // Deltas pass only while this box's own drag is active and has a target element.
            if (isManipulating != false || manipulatedElement == null)
            {
                return;
            }

            lastDragArgs = e;
            modeDragOperation.OnDragDelta(CreateDeliveringArgs(e));
        }

        private void OnDragCompleted(object sender, DeviceInputDragEventArgs e)
        {
            if (e.Id != -1 && enableManipulation) //只以唯一指针为一个单位。
            {
                return;
            }
            if (isManipulating != false || manipulatedElement == null)
            {
                return;
            }
            isManipulating = null;
            if (e.Type == DeviceType.Mouse)
            {
                // Queued at Loaded priority, the cursor is set only after dispatcher work waiting
                // at higher priorities has run.
                Dispatcher.BeginInvoke((Action)(() => PART_TranslateCover.Cursor = currentSettings.Board.GetSettings<CursorBoardSettings>().DragableCursor), DispatcherPriority.Loaded);
            }
            // manipulatedElement is cleared only after this call because CreateDeliveringArgs
            // reads it for the hit-test provider.
            modeDragOperation.OnDragCompleted(CreateDeliveringArgs(e));
            manipulatedElement = null;
            lastDragArgs = null;
        }

        private ModeInputDragEventArgs CreateDeliveringArgs(DeviceInputDragEventArgs e)
        {
            // Positions, offsets and device type are copied unchanged from the device event.
            var args = ModeInputDragEventArgs.FromDeviceInput(e, e.OriginPosition, e.Position, e.OffsetToOrigin, e.OffsetToLast, e.Type);
            // Hit testing targets the element stored as manipulatedElement in OnDragStarted.
            args.HitTestProvider = new SpecifiedModeHitTestProvider(manipulatedElement);
            return args;
        }

        private void InitializeEvents(IModeDragOperation modeDragOperation)
        {
            this.modeDragOperation = modeDragOperation;
            currentSettings = BoardSettingsProvider.Current;
            dragTapSource =
                new DeviceInputDragTapSource(PART_TranslateCover, currentSettings.ThresholdBoardSettings.DragTolerance, false);
            dragTapSource.Attach(OnDragStarted, OnDragDelta, OnDragCompleted);
            // Selection changes rerun Update, load and unload start and stop input handling, and
            // becoming visible refreshes the translate cover.
            IsVisibleChanged += CombineSelectionBox_IsVisibleChanged;
            SelectedElementChanged += CombinedSelectionBox_SelectedElementChanged;
            Loaded += CombinedSelectionBox_Loaded;
            Unloaded += CombinedSelectionBox_Unloaded;
        }

        /// <summary>
        /// 更新方向盘平移覆盖蒙层的显示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CombineSelectionBox_IsVisibleChanged(object sender,DependencyPropertyChangedEventArgs e)
        {
            // Only a change to visible refreshes the cover; hiding leaves its state untouched.
            if ((bool)e.NewValue)
            {
                SetTranslateCoverEnabled();
            }
        }
        /// <summary>
        /// 选中元素属性信息发生更改，准备更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Operator_SelectionUpdated(object sender,EventArgs e)
        {
            FrameLock();
            SetTranslateCoverEnabled();
        }

        private bool GetFrameLockState(IList<Element> elements)
        {
            return elements.Any(x => x.GetIsLocked());
        }

        private void FrameLock()
        {
            // With nothing selected the frame keeps its current visual state.
            if (SelectedElements == null || SelectedElements.Count == 0)
            {
                return;
            }

            // Example: of three selected elements, two locked leaves the frame Normal, three
            // locked switches it to Locked.
            SetFrameLock(SelectedElements.All(element => element.GetIsLocked()));
        }

        /// <summary>
        /// 调节方向盘边框，显示动态折线边框
        /// </summary>
        /// <param name="isDotted"></param>
        public void SetFrameLineDotted(bool isDotted)
        {
            if (isDotted)
            {
                // A dash array of 4, 4 gives dashes and gaps each four stroke thicknesses long;
                // null restores a solid line.
                PART_FrameLine.StrokeDashArray = new DoubleCollection { 4, 4 };
            }
            else
            {
                PART_FrameLine.StrokeDashArray = null;
            }
        }

        /// <summary>
        /// 设置方向盘各部件的光标
        /// </summary>
        private void SetCursorSensor()
        {
            // The cover and rotate handle take fixed cursors from the board's cursor settings.
            PART_TranslateCover.Cursor = currentSettings.Board.GetSettings<CursorBoardSettings>().DragableCursor;
            PART_RotateCorner.Cursor = currentSettings.Board.GetSettings<CursorBoardSettings>().RotateCursor;
            // Each scale corner gets its own angle, 90 degrees apart from its neighbours, for
            // ScaleCornerRotationCursorSensor.
            ScaleCornerRotationCursorSensor.SetAngle(PART_LeftTopCorner,
                new ScaleCornerRotationCursorSensor(315));
            ScaleCornerRotationCursorSensor.SetAngle(PART_LeftBottomCorner,
                new ScaleCornerRotationCursorSensor(225));
            ScaleCornerRotationCursorSensor.SetAngle(PART_RightBottomCorner,
                new ScaleCornerRotationCursorSensor(135));
            ScaleCornerRotationCursorSensor.SetAngle(PART_RightTopCorner,
                new ScaleCornerRotationCursorSensor(45));
        }

        /// <summary>
        /// 调整方向盘模样
        /// </summary>
        private void SetRenderBehavior()
        {
            // These tags are what ResetRenderBehavior removes when SetFrameLock reaches the Locked
            // state.
            SelectionBoxBehavior.SetRenderBehavior(PART_LeftTopCorner, TransformBehavior.ScaleTopLeft);
            SelectionBoxBehavior.SetRenderBehavior(PART_LeftBottomCorner, TransformBehavior.ScaleBottomLeft);
            SelectionBoxBehavior.SetRenderBehavior(PART_RightBottomCorner, TransformBehavior.ScaleBottomRight);
            SelectionBoxBehavior.SetRenderBehavior(PART_RightTopCorner, TransformBehavior.ScaleTopRight);
            SelectionBoxBehavior.SetRenderBehavior(PART_RotateCorner, TransformBehavior.Rotate);
        }

        private void ResetRenderBehavior()
        {
            // Clearing the behaviour of all five handles leaves them with no transform role until
            // SetRenderBehavior runs again.
            PART_LeftTopCorner.ClearValue(SelectionBoxBehavior.RenderBehaviorProperty);
            PART_LeftBottomCorner.ClearValue(SelectionBoxBehavior.RenderBehaviorProperty);
            PART_RightBottomCorner.ClearValue(SelectionBoxBehavior.RenderBehaviorProperty);
            PART_RightTopCorner.ClearValue(SelectionBoxBehavior.RenderBehaviorProperty);
            PART_RotateCorner.ClearValue(SelectionBoxBehavior.RenderBehaviorProperty);
        }

        /// <summary>
        /// 设置平移方向盘的适配器
        /// </summary>
        private void SetAdapter()
        {
            // The adapter wraps a copy of the selection taken here and is rebuilt only on the next
            // load, not when the selection changes.
            manipulationAdapter = new MultElementManipulationAdapter(SelectedElements.ToArray());
            // The handler looks up the slide through the lambda on each call but always gets this
            // same adapter, whatever element it passes.
            onStylusHandler = new ElementManipulationOnStylusHandler(() => CurrentSlide, _ => manipulationAdapter);
            SelectionBoxTransformAction.SetAdapter(this, manipulationAdapter);
            SelectionBoxTransformAction.SetAdapter(PART_Adorner, manipulationAdapter);
            foreach (UIElement child in PART_Root.Children)
            {
                // The translate cover gets no adapter of its own; its input reaches the elements
                // through onStylusHandler and the drag source instead.
                if (child != PART_TranslateCover)
                {
                    SelectionBoxTransformAction.SetAdapter(child, manipulationAdapter);
                }
            }
        }

        private void CheckTemplateElement(string name, FrameworkElement element)
        {
            if (element == null)
            {
                // The part's name is used as the parameter name, so the exception identifies the
                // missing part at construction.
                throw new ArgumentNullException(name,
                    $"缺少对元素{name}的定义或元素{name}类型与内置定义类型{nameof(FrameworkElement)}不匹配");
            }
        }

        private void CheckTemplateElement()
        {
            // Each of the ten template parts is checked, so the rest of the class reads the PART_
            // fields without null checks.
            CheckTemplateElement(nameof(PART_Adorner), PART_Adorner);
            CheckTemplateElement(nameof(PART_FrameLine), PART_FrameLine);
            CheckTemplateElement(nameof(PART_LeftBottomCorner), PART_LeftBottomCorner);
            CheckTemplateElement(nameof(PART_LeftTopCorner), PART_LeftTopCorner);
            CheckTemplateElement(nameof(PART_RightBottomCorner), PART_RightBottomCorner);
            CheckTemplateElement(nameof(PART_RightTopCorner), PART_RightTopCorner);
            CheckTemplateElement(nameof(PART_Root), PART_Root);
            CheckTemplateElement(nameof(PART_RotateCorner), PART_RotateCorner);
            CheckTemplateElement(nameof(PART_RotationLine), PART_RotationLine);
            CheckTemplateElement(nameof(PART_TranslateCover), PART_TranslateCover);
        }

        private void SetElementScaleEnabled(bool? isEnabled)
        {
            PART_LeftTopCorner.Visibility = ToVisibility(isEnabled);
            PART_RightTopCorner.Visibility = ToVisibility(isEnabled);
            PART_RightBottomCorner.Visibility = ToVisibility(isEnabled);
            PART_LeftBottomCorner.Visibility = ToVisibility(isEnabled);
            // Scaling changes always force the frame line visible, which is why
            // Update(TransformParams) sets the frame line after the scale handles so its own value
            // wins.
            SetFrameLineVisibility(true);
        }

        private static Visibility ToVisibility(bool? isEnabled)
        {
            if (isEnabled == null)
            {
                // null maps to Hidden, which keeps the part's layout space, while false maps to
                // Collapsed, which removes it.
                return Visibility.Hidden;
            }

            return isEnabled.Value ? Visibility.Visible : Visibility.Collapsed;
        }

        private void SetElemenRotateEnabled(bool? isEnabled)
        {
            // The rotate handle and its line always share one visibility.
            PART_RotateCorner.Visibility = ToVisibility(isEnabled);
            PART_RotationLine.Visibility = ToVisibility(isEnabled);
        }

        /// <summary>
        /// 设置线框是否允许锁定
        /// </summary>
        /// <param name="isLocked"></param>
        private void SetFrameLock(bool isLocked)
        {
            if (isLocked)
            {
                //如果锁定了线框
                if (VisualStateManager.GoToElementState(PART_FrameLine, "Locked", true))
                {
                    // Once the Locked state is reached the handles lose their transform
                    // behaviours; if FrameLine defines no such state, GoToElementState returns
                    // false and nothing changes.
                    ResetRenderBehavior();
                    return;
                }
            }
            else if (VisualStateManager.GoToElementState(PART_FrameLine, "Normal", true))
            {
                // Unlocking restores the handle behaviours only when the frame line has a Normal
                // state to go to.
                SetRenderBehavior();
            }
        }

        /// <summary>
        /// 是否允许平移，控制蒙层显示
        /// </summary>
        /// <param name="isEnabled"></param>
        private void SetTranslateCoverEnabled(bool isEnabled)
        {
            // A plain bool never yields Hidden here: false collapses the cover.
            PART_TranslateCover.Visibility = ToVisibility(isEnabled);
        }

        private void SetTranslateCoverEnabled()
        {
          // Example: with no predicate matching and a stylus in use, two selected elements show
          // the cover while one collapses it; with no stylus in use it is collapsed unless a
          // predicate matches.
          bool enabled =  SelectedElements.Any(x => elementCoverPredicateList.Any(func => func.Invoke(x))) ||
                                          (Stylus.CurrentStylusDevice != null && SelectedElements.Count != 1);
            SetTranslateCoverEnabled(enabled);
        }

        private void RegisterTranslateCoverManupulation()
        {
            // These four handlers are removed again by UnregisterTranslateCoverManupulation on
            // unload.
            PART_TranslateCover.StylusDown += PART_TranslateCover_StylusDown;
            PART_TranslateCover.StylusMove += PART_TranslateCover_StylusMove;
            PART_TranslateCover.StylusUp += PART_TranslateCover_StylusUp;
            PART_TranslateCover.StylusLeave += PART_TranslateCover_StylusLeave;
        }

        private void UnregisterTranslateCoverManupulation()
        {
            PART_TranslateCover.StylusDown -= PART_TranslateCover_StylusDown;
            PART_TranslateCover.StylusMove -= PART_TranslateCover_StylusMove;
            PART_TranslateCover.StylusUp -= PART_TranslateCover_StylusUp;
            PART_TranslateCover.StylusLeave -= PART_TranslateCover_StylusLeave;
        }

        private void PART_TranslateCover_StylusDown(object sender, StylusDownEventArgs e)
        {
            // 先判断是否允许平移操作
            if (!CanManipulate)
            {
                return;
            }
            // 状态机状态如果为true或者为null
            if (isManipulating == true || isManipulating == null)
            {
                // A press from idle, or another press while the stylus already holds the input, is
                // passed on and marks the stylus as owner; a press during a forwarded drag (false)
                // is ignored.
                onStylusHandler.OnStylusDown(sender, e);
                isManipulating = true;
            }
        }

        private void PART_TranslateCover_StylusMove(object sender, StylusEventArgs e)
        {
            if (isManipulating == true)
            {
                // Moves reach the handler only while the stylus holds the input.
                onStylusHandler.OnStylusMove(sender, e);
            }
        }

        private void PART_TranslateCover_StylusUp(object sender, StylusEventArgs e)
        {
            if (isManipulating == true)
            {
                // StylusUp leaves isManipulating at true; only StylusLeave or unloading returns it
                // to idle.
                onStylusHandler.OnStylusUp(sender, e);
            }
        }

        private void PART_TranslateCover_StylusLeave(object sender, StylusEventArgs e)
        {
            if (isManipulating == true)
            {
                onStylusHandler.OnStylusLeave(sender, e);
                // After a leave the state returns to idle only when the handler reports no
                // manipulation in progress; otherwise the stylus keeps ownership.
                if (!onStylusHandler.IsInManipulation)
                {
                    isManipulating = null;
                }
            }
        }
        #endregion


        [Obsolete]
        private bool CanTranslateCoverShown { get; set; } = true;

        #region [公开方法]
        /// <summary>
        ///     设置是否显示，此方法会调用指定元素选择事件
        /// </summary>
        public void SetVisible(bool isVisible)
        {
            // SetElementScaleEnabled forces the frame line visible, so the frame line's own
            // visibility is set after it.
            SetElementScaleEnabled(isVisible);
            SetElemenRotateEnabled(isVisible);
            PART_FrameLine.Visibility = ToVisibility(isVisible);
            PART_TranslateCover.Visibility = ToVisibility(isVisible);


            // Showing reruns Update, which can collapse handles again when the selection does not
            // allow them; hiding skips Update so the parts set above stay collapsed.
            if (isVisible)
            {
                Update();
            }
        }

        /// <summary>
        /// 按照指定参数更新方向盘各部件的状态
        /// </summary>
        /// <param name="transformParams">若为null，则抛出异常 ArgumentNullException</param>
        public void Update(TransformParams transformParams)
        {
            if (transformParams == null)
            {
                throw new ArgumentNullException(nameof(transformParams));
            }

            //设置旋转的可用性
            if (!transformParams.CanRotate.HasValue)
            {
                // An unset CanRotate falls back to the value cached by the last SetCornerState,
                // not to a fresh computation from the selection.
                SetElemenRotateEnabled(CanRotate);
            }
            else
            {
                SetElemenRotateEnabled(transformParams.CanRotate);
            }

            //设置缩放的可用性
            if (!transformParams.CanScale.HasValue)
            {
                SetElementScaleEnabled(CanScale);
            }
            else
            {
                SetElementScaleEnabled(transformParams.CanScale);
            }

            //设置平移的ablity
            if (transformParams.CanManupulation.HasValue)
            {
                // An explicit value sets the cover directly; when unset, the predicate and stylus
                // rule in SetTranslateCoverEnabled decides.
                SetTranslateCoverEnabled(transformParams.CanManupulation.Value);
            }
            else
            {
                SetTranslateCoverEnabled();
            }

            //设置方框是否显示
            if (transformParams.CanDisplayFrameLine.HasValue)
            {
                SetFrameLineVisibility(transformParams.CanDisplayFrameLine.Value);
            }
            else
            {
                // Unset frame line values give a visible, solid frame.
                SetFrameLineVisibility(true);
            }

            //设置折线标志
            if (transformParams.IsFrameLineDotted.HasValue)
            {
                SetFrameLineDotted(transformParams.IsFrameLineDotted.Value);
            }
            else
            {
                SetFrameLineDotted(false);
            }

            OnSelectionUpdated();
        }

        /// <summary>
        /// 设置框线显示
        /// </summary>
        /// <param name="enabled"></param>
        private void SetFrameLineVisibility(bool enabled)
        {
            PART_FrameLine.Visibility = ToVisibility(enabled);
        }

        /// <summary>
        /// 更新编辑区域的方向盘状态
        /// </summary>
        public void Update()
        {
            // Lock and transform state is recomputed from the current selection on every call,
            // before the handles read it.
            SetCornerState(SelectedElements);
            
            SetElementEnabled();  //设置能否进行缩放与旋转，在此进行更改
           
            SetTranslateCoverEnabled();   //更改平移捕获范围
          
            
            // The marker appears only when every selected element shows its rotation center; an
            // empty selection qualifies too, since CanChangeOrigin returns true for it.
            if (CanChangeOrigin(SelectedElements))//设置方向盘旋转的中心
            {
                if (changeOriginCorner == null)
                {
                    // The marker is created and added to Children once, then reused by switching
                    // its Visibility.
                    changeOriginCorner = GetChangeRotateOriginCorner();
                    Children.Add(changeOriginCorner);
                }
                changeOriginCorner.Visibility = Visibility.Visible;
            }
            else
            {
                if (changeOriginCorner != null)
                {
                    // If the marker was never created there is nothing to hide.
                    changeOriginCorner.Visibility = Visibility.Collapsed;
                }
            }

            // Called after all parts are refreshed, as at the end of the TransformParams overload.
            OnSelectionUpdated();
        }
        #endregion
    }
}
