/*
 * Implements a selection frame on top of TransformFrame: it holds the selected elements, reads the
 * board state and slide from the first of them, and corrects every transform delta before it is
 * applied. TransformDeltaOverride runs two stages in order. The first drops rotation or scaling
 * the selection does not permit and forces corner scaling to a fixed ratio where needed. The
 * second snaps the moving edges to alignment lines of the other elements on the slide and draws
 * the matched guide lines. The alignment data is computed on the first delta of a transform and
 * discarded when that transform completes. Separately, mouse and touch input on the frame is
 * re-raised on parts inside the selected element that are marked as hit-testable in the frame.
 */
using System;
using System.Collections.Generic;
using Sytazo.Windows;
using Sytazo.Windows.Annotations;
using Sytazo.Windows.Controls;
using Sytazo.Windows.VisualTree;
using Sytazo.Windows.VisualTree.Hit;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Keyboard = System.Windows.Input.Keyboard;
using Orientation = System.Windows.Controls.Orientation;

namespace Sytazo.Paint.Selectors {
    /// <summary>
    /// 表示选择器边界变形过程中的一个操作。
    /// </summary>
    /// <param name="oldBounds">操作之前的空间边界。</param>
    /// <param name="newBounds">操作后应得到的空间边界。</param>
    public delegate void TransformOperatingProcess(Rect oldBounds, ref Rect newBounds);

    /// <summary>
    /// 表示 <see cref="TransformFrame"/> 的用于选择功能的实现。
    /// </summary>
    public class SelectorFrame : TransformFrame {
        /// <summary>
        /// Shared empty array used as the initial selection, so the getter returns an empty
        /// sequence rather than null before anything is assigned.
        /// </summary>
        private static readonly IElement[] EmptyElementArray = new IElement[0];

        /// <summary>
        /// 表示当前的选择集。
        /// </summary>
        private IElement[] _selectedElements = EmptyElementArray;

        /// <summary>
        /// 表示当前选择器的遮罩模式。若为 <see cref="FrameCoverMode.None"/>，则表示禁用遮罩能力。
        /// </summary>
        public static readonly DependencyProperty CoverModeProperty = DependencyProperty.Register(
            "CoverMode",
            typeof(FrameCoverMode),
            typeof(SelectorFrame),
            new PropertyMetadata(FrameCoverMode.Body));

        /// <summary>
        /// 创建 <see cref="SelectorFrame"/> 的新实例。
        /// </summary>
        static SelectorFrame() {
            // Points the default style key at this type, so a style and template keyed by
            // SelectorFrame are applied instead of the base class's; Surface looks up its part in
            // that template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SelectorFrame), 
                new FrameworkPropertyMetadata(typeof(SelectorFrame)));
        }

        /// <summary>
        /// 创建 <see cref="SelectorFrame"/> 的新实例。
        /// </summary>
        public SelectorFrame() {
            // The hit-test target is chosen from the selection at Loaded time and released at
            // Unloaded; assigning SelectedElements later does not change it, because the setter
            // never touches _inHitTestElement.
            Loaded += OnLoadedForHitTest;
            Unloaded += OnUnloadedForHitTest;

            // After every completed transform the alignment cache is reset and the guides erased,
            // so the next transform rebuilds alignments from the slide's current layout.
            TransformCompleted += OnTransformCompletedForAlignments;
        }

        /// <summary>
        /// 获取或指定当前的选择集。
        /// </summary>
        public IEnumerable<IElement> SelectedElements {
            get {
                // Returns the stored array itself, so a caller can see the same instance that was
                // assigned when an array was passed in.
                return _selectedElements;
            }
            set {
                // An IElement[] is stored as given without copying; any other sequence is
                // enumerated once into a new array, so later reads see a fixed set.
                _selectedElements = value as IElement[] ?? value.ToArray();
                // Board state and slide come from the first element only; an empty selection sets
                // both to null.
                var firstElement = _selectedElements.FirstOrDefault();
                if (firstElement == null) {
                    BoardState = null;
                    SelectedSlide = null;
                    return;
                }
                BoardState = ElementProperty.GetBoardState(firstElement);
                SelectedSlide = ElementProperty.GetSlide(firstElement);
            }
        }

        /// <summary>
        /// 获取当前选择集所在画板的状态。
        /// </summary>
        protected BoardState BoardState { get; private set; }

        /// <summary>
        /// 获取当前被选择的幻灯片。
        /// </summary>
        protected Slide SelectedSlide { get; private set; }

        /// <summary>
        /// 获取或设置一个值，该值指示对齐线功能是否可用。
        /// </summary>
        public bool IsAlignmentEnabled {
            get {
                // Holding either Alt key suspends alignment for as long as it is pressed, without
                // changing the stored flag; the keys are read on every get, so each delta sees the
                // current key state.
                return !IsAltDown() && _isAlignmentEnabled;
            }
            set {
                _isAlignmentEnabled = value;
            }
        }

        /// <summary>
        /// 返回一个值指示键盘上的ALt键是否按下。
        /// </summary>
        /// <returns></returns>
        private bool IsAltDown() {
            return Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt);
        }

        /// <summary>
        /// 获取或设置当前选择器的遮罩模式。
        /// </summary>
        public FrameCoverMode CoverMode {
            get {
                return (FrameCoverMode)GetValue(CoverModeProperty);
            }
            set {
                SetValue(CoverModeProperty, value);
            }
        }

        /// <summary>
        /// 'new' hides the base member of the same name; this class looks up its surface part under
        /// this name.
        /// </summary>
        private new const string SurfaceTemplateName = "PART_Surface";

        /// <summary>
        /// 获取 <see cref="TransformFrame"/> 的场地实例。
        /// </summary>
        /// <value>一个表示 <see cref="Dock"/> 实例中的用于托管所有边界变形控制手柄的区域，为 <see cref="Panel"/>。</value>
        [CanBeNull]
        protected new Panel Surface {
            get {
                // The lookup runs against the applied template on every access; FindName yields
                // null when no part has this name, and a part of another type fails the Panel
                // cast.
                return (Panel)Template.FindName(SurfaceTemplateName, this);
            }
        }

        /// <summary>
        /// 表示当前承担命中测试的元素。
        /// </summary>
        private UIElement _inHitTestElement;
        /// <summary>
        /// Backing field for IsAlignmentEnabled; alignment starts enabled.
        /// </summary>
        private bool _isAlignmentEnabled = true;

        /// <summary>
        /// Sealed, so subclasses cannot reorder the two stages. The fixed-ratio stage runs first
        /// and may rewrite the operation, the delta and the bounds; the alignment stage then works
        /// on those results.
        /// </summary>
        protected sealed override TransformDeltaEventArgs TransformDeltaOverride(
            TransfomType transformType, TransformOperation operation, TransformDelta delta, Rect oldBounds,
            ref Rect newBounds) {
            var interceptInfo = TransformDeltaOverrideForFixedRatioTransform(transformType, operation, delta,
                oldBounds, ref newBounds);

            // Copying the first stage's output back is what lets a plain corner operation that was
            // relabeled as fixed-ratio reach the fixed-ratio snapping handlers below.
            transformType = interceptInfo.TransfomType;
            operation = interceptInfo.TransformOperation;
            delta = interceptInfo.Delta;
            oldBounds = interceptInfo.OldBounds;
            newBounds = interceptInfo.NewBounds;

            // 如果启用了手柄操作时的对齐能力，添加对齐处理分支
            interceptInfo = TransformDeltaOverrideForAlignment(transformType, operation, delta, oldBounds,
                ref newBounds);

            // The alignment stage's arguments are the final result; newBounds has also been
            // updated through ref by both stages.
            return interceptInfo;
        }

        /// <summary>
        /// 根据允许的变形类型更新各控制手柄的可用状态。
        /// </summary>
        /// <param name="permitted">允许的变形类型。</param>
        public void UpdateTransformState(PermittedTransforms permitted) {
            // Each handle group is enabled from the selection's permission flags. The center
            // handles on one axis need both opposite sides: LeftCenterScale without
            // RightCenterScale disables both horizontal center handles.
            IsTranslationHandleEnabled = permitted.ContainsValue(PermittedTransforms.Translate);
            IsRotationHandleEnabled = permitted.ContainsValue(PermittedTransforms.Rotate);
            AreHorizontalCenterHandlesEnabled = permitted.ContainsValue(PermittedTransforms.LeftCenterScale) &&
                                                permitted.ContainsValue(PermittedTransforms.RightCenterScale);
            AreVerticalCenterHandlesEnabled = permitted.ContainsValue(PermittedTransforms.TopCenterScale) &&
                                              permitted.ContainsValue(PermittedTransforms.BottomCenterScale);
            AreCornerHandlesEnabled = permitted.ContainsValue(PermittedTransforms.CornerScale);
        }

        /// <summary>
        /// Applies the selection's permissions to a delta and enforces fixed-ratio corner scaling.
        /// It returns event args carrying the possibly changed operation, delta and bounds.
        /// </summary>
        private TransformDeltaEventArgs TransformDeltaOverrideForFixedRatioTransform(
            TransfomType transformType, TransformOperation operation, TransformDelta delta, Rect oldBounds,
            ref Rect newBounds) {
            // Permissions are recomputed from the whole current selection on every delta.
            var permittedTransforms = SelectedElements.GetPermittedTransform();

            // Without the Rotate permission the rotation part of the delta is zeroed, so a
            // rotation drag leaves the angle unchanged.
            if (!permittedTransforms.ContainsValue(PermittedTransforms.Rotate)) {
                delta.Rotation = 0;
            }
            // When none of the flags covered by the 0xFF00 mask is set, the scale part is reset to
            // identity.
            if (((int)permittedTransforms & 0xFF00) == 0) {
                delta.Scale = TransformDelta.IdentityScale;
            }

            #region 处理所有的固定比例变形

            var isFixedRatioTransform = false;

            // A plain corner scale becomes fixed-ratio only when the selection carries one of the
            // two fixed-ratio flags; the FixedRatio corner operations always are. Every other
            // operation leaves isFixedRatioTransform false and passes through unchanged.
            switch (operation) {
                // 拉伸(Scaling)类型
                case TransformOperation.ScalingCornerTopLeft:
                case TransformOperation.ScalingCornerTopRight:
                case TransformOperation.ScalingCornerBottomRight:
                case TransformOperation.ScalingCornerBottomLeft:
                    if (permittedTransforms.ContainsValue(PermittedTransforms.FixedRatioByDefaultFlag) ||
                        permittedTransforms.ContainsValue(PermittedTransforms.FixedRatioFlag)) {
                        isFixedRatioTransform = true;
                    }
                    break;

                    // 等比例缩放
                case TransformOperation.FixedRatioScalingCornerTopLeft:
                case TransformOperation.FixedRatioScalingCornerTopRight:
                case TransformOperation.FixedRatioScalingCornerBottomRight:
                case TransformOperation.FixedRatioScalingCornerBottomLeft:
                    isFixedRatioTransform = true;
                    break;
            }

            if (isFixedRatioTransform) {
                // Both axes take the larger of the two factors. For example, a scale of (1.2, 0.9)
                // becomes (1.2, 1.2).
                var scaleRatio = Math.Max(delta.Scale.X, delta.Scale.Y);
                delta = new TransformDelta(
                    delta.Translation, delta.Rotation,
                    new Vector(scaleRatio, scaleRatio),
                    delta.Center);

                // newBounds is rebuilt from oldBounds through the adjusted delta, so the caller's
                // proposed bounds are discarded.
                newBounds = delta.Transform(oldBounds);

                // 更新变形操作的标签
                if (operation == TransformOperation.ScalingCornerTopLeft)
                    operation = TransformOperation.FixedRatioScalingCornerTopLeft; // 等比例缩放
                // Relabeling makes the alignment stage dispatch to the fixed-ratio handlers.
                // Operations that are already fixed-ratio match none of these checks and stay as
                // they are.
                if (operation == TransformOperation.ScalingCornerTopRight)
                    operation = TransformOperation.FixedRatioScalingCornerTopRight; // 等比例缩放
                if (operation == TransformOperation.ScalingCornerBottomRight)
                    operation = TransformOperation.FixedRatioScalingCornerBottomRight; // 等比例缩放
                if (operation == TransformOperation.ScalingCornerBottomLeft)
                    operation = TransformOperation.FixedRatioScalingCornerBottomLeft; // 等比例缩放
            }

            #endregion

            // oldBounds and transformType are passed through unchanged.
            return new TransformDeltaEventArgs(transformType, operation, this, delta, oldBounds, newBounds);
        }

        /// <summary>
        /// 处理选择器命中测试布局的加载。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="routedEventArgs"></param>
        private void OnLoadedForHitTest(object sender, RoutedEventArgs routedEventArgs) {
            var selectedElements = SelectedElements;
            // The element returned by OneOrDefault becomes the target only when it is a UIElement.
            // Otherwise the field stays null, no part is notified and TransmitEvents forwards
            // nothing.
            _inHitTestElement = selectedElements.OneOrDefault() as UIElement;
            if (_inHitTestElement == null) {
                return;
            }
            // Every descendant FrameworkElement that implements IHitTestInFrame is told it is
            // selected, and is given this frame and its Surface panel.
            var hitTestInFrames = _inHitTestElement.Descendents<FrameworkElement>(
                x => x is IHitTestInFrame).OfType<IHitTestInFrame>();
            foreach (var command in hitTestInFrames) {
                command.Selected(new FrameHitTestArgs(this, Surface));
            }
        }

        /// <summary>
        /// 处理选择器命中测试布局的卸载。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="routedEventArgs"></param>
        private void OnUnloadedForHitTest(object sender, RoutedEventArgs routedEventArgs) {
            // There is nothing to undo when loading found no target.
            if (_inHitTestElement == null) {
                return;
            }
            var hitTestInFrames = _inHitTestElement.Descendents<FrameworkElement>(
                x => x is IHitTestInFrame).OfType<IHitTestInFrame>();
            foreach (var command in hitTestInFrames) {
                command.Unselected(new FrameHitTestArgs(this, Surface));
            }
            // Clearing the target turns off input forwarding until the frame is loaded again.
            _inHitTestElement = null;
        }

        /// <summary>
        /// All twelve mouse and touch overrides, tunneling and bubbling, call the base handler
        /// first and then forward the same input to the selected element's content.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e) {
            base.OnPreviewMouseDown(e);
            TransmitEvents(e);
        }

        protected override void OnMouseDown(MouseButtonEventArgs e) {
            base.OnMouseDown(e);
            TransmitEvents(e);
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e) {
            base.OnPreviewMouseMove(e);
            TransmitEvents(e);
        }

        protected override void OnMouseMove(MouseEventArgs e) {
            base.OnMouseMove(e);
            TransmitEvents(e);
        }

        protected override void OnPreviewMouseUp(MouseButtonEventArgs e) {
            base.OnPreviewMouseUp(e);
            TransmitEvents(e);
        }

        protected override void OnMouseUp(MouseButtonEventArgs e) {
            base.OnMouseUp(e);
            TransmitEvents(e);
        }

        protected override void OnPreviewTouchDown(TouchEventArgs e) {
            base.OnPreviewTouchDown(e);
            TransmitEvents(e);
        }

        protected override void OnTouchDown(TouchEventArgs e) {
            base.OnTouchDown(e);
            TransmitEvents(e);
        }

        protected override void OnPreviewTouchMove(TouchEventArgs e) {
            base.OnPreviewTouchMove(e);
            TransmitEvents(e);
        }

        protected override void OnTouchMove(TouchEventArgs e) {
            base.OnTouchMove(e);
            TransmitEvents(e);
        }

        protected override void OnPreviewTouchUp(TouchEventArgs e) {
            base.OnPreviewTouchUp(e);
            TransmitEvents(e);
        }

        protected override void OnTouchUp(TouchEventArgs e) {
            base.OnTouchUp(e);
            TransmitEvents(e);
        }

        /// <summary>
        /// Re-raises a mouse or touch input on at most one visual inside the hit-test target,
        /// namely the first one the hit-test filter meets for which GetIsHitTestVisibleInFrame
        /// returns true.
        /// </summary>
        private void TransmitEvents(InputEventArgs e) {
            if (_inHitTestElement == null) {
                return;
            }
            var mouseArgs = e as MouseEventArgs;
            var touchArgs = e as TouchEventArgs;
            Point eventPoint;
            if (mouseArgs != null) {
                // The position is taken relative to the target, so the point hit test below runs
                // in the target's own coordinate space.
                eventPoint = mouseArgs.GetPosition(_inHitTestElement);
            }
            else if (touchArgs != null) {
                eventPoint = touchArgs.GetTouchPoint(_inHitTestElement).Position;
            }
            else {
                // Input that is neither mouse nor touch is not forwarded.
                return;
            }

            // Returning Stop ends the whole hit test at the first matching visual, so each input
            // is raised on one element at most. A match that is not a UIElement still stops the
            // test without receiving anything, and the result callback only continues the walk.
            VisualTreeHelper.HitTest(_inHitTestElement,
                element => {
                    if (GetIsHitTestVisibleInFrame(element)) {
                        var element1 = element as UIElement;
                        if (element1 != null) {
                            element1.RaiseEvent(CreateNewArgs(e));
                        }
                        return HitTestFilterBehavior.Stop;
                    }
                    return HitTestFilterBehavior.Continue;
                },
                result => HitTestResultBehavior.Continue,
                new PointHitTestParameters(eventPoint));
        }

        /// <summary>
        /// Builds a fresh copy of the input args instead of re-raising the instance that is routing
        /// through the frame. MouseButtonEventArgs derives from MouseEventArgs, so it is tested
        /// first to keep ChangedButton.
        /// </summary>
        private static RoutedEventArgs CreateNewArgs(InputEventArgs e) {
            var mouseButtonEventArgs = e as MouseButtonEventArgs;
            var mouseEventArgs = e as MouseEventArgs;
            var touchEventArgs = e as TouchEventArgs;
            RoutedEventArgs newArgs = null;
            if (mouseButtonEventArgs != null) {
                newArgs = new MouseButtonEventArgs(
                    mouseButtonEventArgs.MouseDevice,
                    mouseButtonEventArgs.Timestamp,
                    mouseButtonEventArgs.ChangedButton,
                    mouseButtonEventArgs.StylusDevice);
            }
            else if (mouseEventArgs != null) {
                newArgs = new MouseEventArgs(mouseEventArgs.MouseDevice, mouseEventArgs.Timestamp,
                    mouseEventArgs.StylusDevice);
            }
            else if (touchEventArgs != null) {
                newArgs = new TouchEventArgs(touchEventArgs.TouchDevice, touchEventArgs.Timestamp);
            }
            // Copying RoutedEvent makes the re-raised event the same kind, for example
            // PreviewMouseDown.
            newArgs.RoutedEvent = e.RoutedEvent;

            return newArgs;
        }

        #region 处理吸附

        /// <summary>
        /// 表示当前幻灯片上除选择集以外的元素的对齐线信息。
        /// </summary>
        private ElementAlignments _currentElementAlignments;

        /// <summary>
        /// 存储画板上当前元素对齐线的信息。
        /// </summary>
        private void CalculateAlignments() {
            // Alignments are built from every element on the slide except the selected ones, so a
            // moving selection never snaps to itself.
            _currentElementAlignments = AlignmentGenerator.GetAlignments(SelectedSlide,
                SelectedSlide.Elements.Except(SelectedElements ?? Enumerable.Empty<IElement>()));
            // MinSizeForScale becomes the threshold times the ratio on both axes. For example, a
            // threshold of 5 and a ratio of 2 give 10 by 10, the smallest width and height the
            // scale handlers accept after snapping.
            var bounds = BoardState.AlignmentThreshold * BoardState.PantographRatio;
            MinSizeForScale = new Size(bounds, bounds);
        }

        /// <summary>
        /// 结束一次变形操作的对齐过程。
        /// </summary>
        private void OnTransformCompletedForAlignments(object sender, TransformCompletedEventArgs e) {
            // A null cache makes TransformDeltaOverrideForAlignment call CalculateAlignments again
            // on the next transform's first delta.
            _currentElementAlignments = null;
            ClearAlignmentLinesDrawing();
        }

        /// <summary>
        /// 对特定的对齐线执行对齐。
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        [Pure]
        private AlignmentResult AlignLine(AlignmentLine line) {
            // Needs the cache to be non-null; TransformDeltaOverrideForAlignment checks this
            // before any handler calls AlignLine.
            return _currentElementAlignments.AlignLines(line, BoardState);
        }

        /// <summary>
        /// 绘制一个或多个对齐线。
        /// </summary>
        /// <param name="lines">若传入多个对齐线，则表示他们将被绘制在同一个 <see cref="DrawingGroup"/> 内。</param>
        private void DrawAlignmentLines(params AlignmentLine[] lines) {
            // An empty call clears the guides; otherwise all lines are merged into one alignments
            // object and drawn on the selected slide.
            if (lines.Any()) {
                var alignmentsTempBuilder = new ElementsAlignmentsBuilder();
                foreach (var alignment in lines) {
                    alignmentsTempBuilder.Union(alignment);
                }
                var elementAlignments = alignmentsTempBuilder.ToAlignments();
                AlignmentPen.Draw(SelectedSlide, elementAlignments);
            } else {
                AlignmentPen.Clear();
            }
        }

        /// <summary>
        /// 绘制多个对齐线。
        /// </summary>
        /// <param name="lines"></param>
        private void DrawAlignmentLines(IEnumerable<AlignmentLine> lines) {
            // An array is passed on directly; any other sequence is copied once.
            var alignmentLines = lines as AlignmentLine[] ?? lines.ToArray();
            DrawAlignmentLines(alignmentLines);
        }

        /// <summary>
        /// 清除对齐线的绘制。
        /// </summary>
        private void ClearAlignmentLinesDrawing() {
            AlignmentPen.Clear();
        }

        /// <summary>
        /// Snaps the proposed bounds to other elements' alignment lines, using a handler chosen by
        /// the operation. Each handler replaces the delta and may move newBounds.
        /// </summary>
        protected TransformDeltaEventArgs TransformDeltaOverrideForAlignment(
            TransfomType transformType, TransformOperation operation, TransformDelta delta,
            Rect oldBounds, ref Rect newBounds) {
            // Alignment is off when the flag is false or Alt is held: the guides are cleared and
            // the input is returned unchanged.
            if (!IsAlignmentEnabled) {
                ClearAlignmentLinesDrawing();
                return new TransformDeltaEventArgs(transformType, operation, this, delta, oldBounds, newBounds);
            }
            if (_currentElementAlignments == null) {
                // The cache is computed once per transform, on its first delta, and reused until
                // TransformCompleted clears it.
                CalculateAlignments();
            }
            // If no alignments could be built, the bounds are left unsnapped.
            if (_currentElementAlignments == null) {
                return new TransformDeltaEventArgs(transformType, operation, this, delta, oldBounds, newBounds);
            }

            switch (operation) {
                // A drag keeps the incoming delta and only adds a translation; every scale handler
                // below rebuilds the delta from the bounds.
                case TransformOperation.DraggingMove:
                    delta = HandleDraggingMoveAlignments(delta, ref newBounds);
                    break;

                    #region 常见的从边角向外拉_没有等比例缩放

                case TransformOperation.ScalingCornerTopRight:
                    delta = HandleScaleTopRightAlignments(oldBounds, ref newBounds);
                    break;

                case TransformOperation.ScalingCornerBottomRight:
                    delta = HandleScaleBottomRightAlignments(oldBounds, ref newBounds);
                    break;

                case TransformOperation.ScalingCornerTopLeft:
                    delta = HandleScaleTopLeftAlignments(oldBounds, ref newBounds);
                    break;

                case TransformOperation.ScalingCornerBottomLeft:
                    delta = HandleScaleBottomLeftAlignments(oldBounds, ref newBounds);
                    break;

                case TransformOperation.ScalingCenterBottom:
                    delta = HandleScaleBottomCenterAlignments(oldBounds, ref newBounds);
                    break;

                case TransformOperation.ScalingCenterTop:
                    delta = HandleScaleTopCenterAlignments(oldBounds, ref newBounds);
                    break;

                case TransformOperation.ScalingCenterLeft:
                    delta = HandleScaleLeftCenterAlignments(oldBounds, ref newBounds);
                    break;

                case TransformOperation.ScalingCenterRight:
                    delta = HandleScaleRightCenterAlignments(oldBounds, ref newBounds);
                    break;

                    #endregion

                    #region 常见的从边角向外拉_有等比例缩放

                case TransformOperation.FixedRatioScalingCornerTopLeft:
                    delta = HandleScaleTopLeftInFixedRatioAlignments(oldBounds, ref newBounds);
                    break;

                case TransformOperation.FixedRatioScalingCornerTopRight:
                    delta = HandleScaleTopRightInFixedRatioAlignments(oldBounds, ref newBounds);
                    break;

                case TransformOperation.FixedRatioScalingCornerBottomRight:
                    delta = HandleScaleBottomRightInFixedRatioAlignments(oldBounds, ref newBounds);
                    break;

                case TransformOperation.FixedRatioScalingCornerBottomLeft:
                    delta = HandleScaleBottomLeftInFixedRatioAlignments(oldBounds, ref newBounds);
                    break;

                // Rotation never snaps; any guides from earlier deltas are erased.
                case TransformOperation.Rotation:
                    ClearAlignmentLinesDrawing();
                    break;

                    #endregion
            }

            // Operations with no case keep their delta and bounds, and any guides already drawn
            // stay. The operation is stamped on the delta in every case.
            delta.TransformOperation = operation;

            return new TransformDeltaEventArgs(transformType, operation, this, delta, oldBounds, newBounds);
        }

        #region 各变形操作的具体实现

        /// <summary>
        /// Snaps a moved rectangle on each axis independently. All edges and center lines are
        /// tried, and the closest match on each axis sets that axis's move.
        /// </summary>
        private TransformDelta HandleDraggingMoveAlignments(TransformDelta delta, ref Rect desiredBounds) {
            // !目标: 使拖动的矩形尽可能多的完成对齐操作。这里提供的逻辑是:
            // 一次性同时向上下方向，左右方向分别依各自范围内的最小最大渐进值进行对齐

            var rect = desiredBounds.ToSlideRect(BoardState);
            // Line positions are in slide units, because the rectangle was converted with
            // ToSlideRect.
            var boundsAlignments = new BoundsAlignmentLines(rect);
            // 记录最近的对齐水平和竖直线
            var hMinCloseLevel = double.PositiveInfinity;
            var wMinCloseLevel = double.PositiveInfinity;
            double wTargetMove = 0;
            double hTargetMove = 0;
            var horizontalAlignments = new List<AlignmentLine>();
            var verticalAlignments = new List<AlignmentLine>();

            // 横向对齐
            foreach (var line in boundsAlignments.EnumerateHorizontalLines()) {
                // 所有水平线都接受对齐操作
                var result = AlignLine(line);
                // Horizontal lines are scored against wMinCloseLevel and set hTargetMove. A match
                // at least as close as the best so far replaces it, and ties keep adding lines.
                // The list is emptied first when the match's Offset differs from the move recorded
                // so far, so only lines sharing one move are drawn together.
                if (result.IsAligned && result.CloseLevel.LowerOrEqual(wMinCloseLevel)) {
                    // 如果对齐的水平线接近程度小于当前的最近程度，则记录为新的起点。
                    // 同时每次向要拖放到的矩形融入更多的对齐线。
                    if (!hTargetMove.DoubleEquals(result.Offset)) {
                        horizontalAlignments.Clear();
                    }
                    wMinCloseLevel = result.CloseLevel;
                    // The move is the target line's position minus this edge's position, so that
                    // edge lands exactly on the target.
                    hTargetMove = result.Line.Position - line.Position;
                    horizontalAlignments.Add(result.Line);
                    // Besides the target line, a copy spanning the selection's own range is placed
                    // at the target position, so the guide covers both shapes.
                    horizontalAlignments.Add(new AlignmentLine(result.Line.Position,
                                                               line.RangeMin, line.RangeMax, line.Type,
                                                               Orientation.Horizontal));
                }
            }

            // 竖向对齐
            foreach (var line in boundsAlignments.EnumerateVerticalLines()) {
                // 所有竖直线都接受对齐操作
                var result = AlignLine(line);
                // The same rule applied to vertical lines, scored against hMinCloseLevel, sets
                // wTargetMove.
                if (result.IsAligned && result.CloseLevel.LowerOrEqual(hMinCloseLevel)) {
                    // 如果对齐的竖直线接近程度小于当前的最近程度，则记录为新的起点。
                    // 同时每次向要拖放到的矩形融入更多的对齐线。
                    if (!wTargetMove.DoubleEquals(result.Offset)) {
                        verticalAlignments.Clear();
                    }
                    hMinCloseLevel = result.CloseLevel;
                    wTargetMove = result.Line.Position - line.Position;
                    verticalAlignments.Add(result.Line);
                    verticalAlignments.Add(new AlignmentLine(result.Line.Position,
                                                             line.RangeMin, line.RangeMax, line.Type,
                                                             Orientation.Vertical));
                }
            }

            var alignments = new List<AlignmentLine>();
            alignments.AddRange(horizontalAlignments);
            alignments.AddRange(verticalAlignments);
            // When nothing aligned, the list is empty and the call clears any previous guides.
            DrawAlignmentLines(alignments);

            // wTargetMove, from vertical lines, is the X move and hTargetMove the Y move; the
            // vector is converted from slide units back to the board's coordinates.
            var slideVector = new SlideVector(wTargetMove, hTargetMove);
            var vector = slideVector.ToVector(BoardState);

            // The bounds and the delta's translation are shifted by the same vector, so they stay
            // consistent.
            desiredBounds.Offset(vector.X, vector.Y);
            delta.Translation += vector;

            return delta;
        }

        /// <summary>
        /// Each corner handler names the two edges that move and how to rebuild the rectangle; the
        /// opposite edges stay fixed. For top-right, rect (10, 10, 100, 50) with offset (4, -3)
        /// gives top 7 and asks for a size of 104 by 53.
        /// </summary>
        private TransformDelta HandleScaleTopRightAlignments(Rect oldBounds, ref Rect newBounds) {
            return HandleScaleAlignments(oldBounds, ref newBounds,
                lines => lines.Top,
                lines => lines.Right,
                (rect, offset) => new Rect(new Point(rect.Left, rect.Top + offset.Y),
                    DoubleUtils.NewPositiveSize(rect.Width + offset.X, rect.Height - offset.Y)));
        }

        private TransformDelta HandleScaleBottomRightAlignments(Rect oldBounds, ref Rect newBounds) {
            return HandleScaleAlignments(oldBounds, ref newBounds,
                lines => lines.Bottom,
                lines => lines.Right,
                (rect, offset) => new Rect(rect.TopLeft,
                    DoubleUtils.NewPositiveSize(rect.Width + offset.X, rect.Height + offset.Y)));
        }

        private TransformDelta HandleScaleTopLeftAlignments(Rect oldBounds, ref Rect newBounds) {
            return HandleScaleAlignments(oldBounds, ref newBounds,
                lines => lines.Top,
                lines => lines.Left,
                (rect, offset) => new Rect(new Point(rect.Left + offset.X, rect.Top + offset.Y),
                    DoubleUtils.NewPositiveSize(rect.Width - offset.X, rect.Height - offset.Y)));
        }

        private TransformDelta HandleScaleBottomLeftAlignments(Rect oldBounds, ref Rect newBounds) {
            return HandleScaleAlignments(oldBounds, ref newBounds,
                lines => lines.Bottom,
                lines => lines.Left,
                (rect, offset) => new Rect(new Point(rect.X + offset.X, rect.Top),
                    DoubleUtils.NewPositiveSize(rect.Width - offset.X, rect.Height + offset.Y)));
        }

        /// <summary>
        /// The center handlers pass null for the axis their handle does not move, so only one edge
        /// can snap.
        /// </summary>
        private TransformDelta HandleScaleBottomCenterAlignments(Rect oldBounds, ref Rect newBounds) {
            return HandleScaleAlignments(oldBounds, ref newBounds,
                lines => lines.Bottom,
                null,
                (rect, offset) => new Rect(rect.TopLeft, DoubleUtils.NewPositiveSize(rect.Width, rect.Height + offset.Y)));
        }

        private TransformDelta HandleScaleTopCenterAlignments(Rect oldBounds, ref Rect newBounds) {
            return HandleScaleAlignments(oldBounds, ref newBounds,
                lines => lines.Top,
                null,
                (rect, offset) => new Rect(new Point(rect.Left, rect.Top + offset.Y),
                                           DoubleUtils.NewPositiveSize(rect.Width, rect.Height - offset.Y)));

        }

        private TransformDelta HandleScaleLeftCenterAlignments(Rect oldBounds, ref Rect newBounds) {
            return HandleScaleAlignments(oldBounds, ref newBounds,
                null,
                lines => lines.Left,
                (rect, offset) => new Rect(new Point(rect.X + offset.X, rect.Top),
                                           DoubleUtils.NewPositiveSize(rect.Width - offset.X, rect.Height)));
        }

        private TransformDelta HandleScaleRightCenterAlignments(Rect oldBounds, ref Rect newBounds) {
            return HandleScaleAlignments(oldBounds, ref newBounds,
                null,
                lines => lines.Right,
                (rect, offset) => new Rect(rect.TopLeft,
                                           DoubleUtils.NewPositiveSize(rect.Width + offset.X, rect.Height)));
        }

        /// <summary>
        /// Snaps at most one horizontal and one vertical edge of the proposed bounds. Each edge
        /// that aligns contributes its offset, and calculateNewBounds turns the combined offset
        /// into the new rectangle.
        /// </summary>
        private TransformDelta HandleScaleAlignments(Rect oldBounds, ref Rect newBounds,
            Func<BoundsAlignmentLines, AlignmentLine> getHorizontalLine,
            Func<BoundsAlignmentLines, AlignmentLine> getVerticalLine,
            Func<Rect, Vector, Rect> calculateNewBounds)
        {
            // The edges come from the proposed newBounds, not oldBounds, so snapping corrects
            // where the handle currently is.
            var lines = new BoundsAlignmentLines(newBounds.ToSlideRect(BoardState));
            double x = 0, y = 0;
            var alignments = new List<AlignmentLine>();
            var horizontalLine = getHorizontalLine == null ? null : getHorizontalLine(lines);
            if (horizontalLine != null) {
                var result = AlignLine(horizontalLine);
                if (result.IsAligned) {
                    // A matched horizontal edge gives the Y offset, target position minus edge
                    // position, in slide units.
                    y = result.Line.Position - horizontalLine.Position;
                    alignments.Add(result.Line);
                    alignments.Add(new AlignmentLine(result.Line.Position,
                                                     horizontalLine.RangeMin, horizontalLine.RangeMax,
                                                     horizontalLine.Type,
                                                     Orientation.Horizontal));
                }
            }
            var veticalLine = getVerticalLine == null ? null : getVerticalLine(lines);
            if (veticalLine != null) {
                var result = AlignLine(veticalLine);
                if (result.IsAligned) {
                    // A matched vertical edge gives the X offset.
                    x = result.Line.Position - veticalLine.Position;
                    alignments.Add(result.Line);
                    alignments.Add(new AlignmentLine(result.Line.Position,
                                                     veticalLine.RangeMin, veticalLine.RangeMax,
                                                     veticalLine.Type,
                                                     Orientation.Vertical));
                }
            }

            var vector = new SlideVector(x, y).ToVector(BoardState);

            // The offset is applied to the proposed bounds, not to the original ones.
            var resultRect = calculateNewBounds(newBounds, vector);
            var width = resultRect.Width;
            var height = resultRect.Height;
            var left = resultRect.X;
            var top = resultRect.Y;
            // Each axis falls back separately. If the snapped width is infinite or below
            // MinSizeForScale, the unsnapped left and width are kept and the vertical guides
            // dropped. For example, with a minimum of 10, a snapped width of 6 reverts to
            // newBounds' width.
            if (double.IsInfinity(resultRect.Width) ||
                Math.Abs(width) < MinSizeForScale.Width) {
                left = newBounds.X;
                width = newBounds.Width;
                alignments.RemoveAll(x1 => x1.Orientation == Orientation.Vertical);
            }
            // The same fallback on the Y axis keeps the unsnapped top and height and drops the
            // horizontal guides.
            if (double.IsInfinity(resultRect.Height) ||
                Math.Abs(height) < MinSizeForScale.Height) {
                top = newBounds.Y;
                height = newBounds.Height;
                alignments.RemoveAll(x1 => x1.Orientation == Orientation.Horizontal);
            }
            DrawAlignmentLines(alignments);
            newBounds = new Rect(left, top, width, height);
            // The delta is rebuilt from the original and final bounds, replacing the incoming one.
            return TransformDelta.FromBounds(oldBounds, newBounds);
        }

        /// <summary>
        /// The fixed-ratio corners reuse the same rectangle-rebuilding rules as the plain corners;
        /// only the sizing that follows differs.
        /// </summary>
        private TransformDelta HandleScaleTopRightInFixedRatioAlignments(Rect oldBounds, ref Rect newBounds) {
            return HandleScaleInFixedRatioAlignments(oldBounds, ref newBounds,
                lines => lines.Top,
                lines => lines.Right,
                (rect, offset) => new Rect(new Point(rect.Left, rect.Top + offset.Y),
                    DoubleUtils.NewPositiveSize(rect.Width + offset.X, rect.Height - offset.Y)));
        }

        private TransformDelta HandleScaleBottomRightInFixedRatioAlignments(Rect oldBounds, ref Rect newBounds) {
            return HandleScaleInFixedRatioAlignments(oldBounds, ref newBounds,
                lines => lines.Bottom,
                lines => lines.Right,
                (rect, offset) => new Rect(rect.TopLeft,
                    DoubleUtils.NewPositiveSize(rect.Width + offset.X, rect.Height + offset.Y)));
        }

        private TransformDelta HandleScaleTopLeftInFixedRatioAlignments(Rect oldBounds, ref Rect newBounds) {
            return HandleScaleInFixedRatioAlignments(oldBounds, ref newBounds,
                lines => lines.Top,
                lines => lines.Left,
                (rect, offset) => new Rect(new Point(rect.Left + offset.X, rect.Top + offset.Y),
                    DoubleUtils.NewPositiveSize(rect.Width - offset.X, rect.Height - offset.Y)));
        }

        private TransformDelta HandleScaleBottomLeftInFixedRatioAlignments(Rect oldBounds, ref Rect newBounds) {
            return HandleScaleInFixedRatioAlignments(oldBounds, ref newBounds,
                lines => lines.Bottom,
                lines => lines.Left,
                (rect, offset) => new Rect(new Point(rect.X + offset.X, rect.Top),
                    DoubleUtils.NewPositiveSize(rect.Width - offset.X, rect.Height + offset.Y)));
        }

        /// <summary>
        /// Snaps one corner while keeping oldBounds' aspect ratio. Only one axis can drive the
        /// size, so the closer of the two edges wins and the other dimension follows from the
        /// ratio.
        /// </summary>
        private TransformDelta HandleScaleInFixedRatioAlignments(Rect oldBounds, ref Rect newBounds,
            [NotNull] Func<BoundsAlignmentLines, AlignmentLine> getHorizontalLine,
            [NotNull] Func<BoundsAlignmentLines, AlignmentLine> getVerticalLine,
            [NotNull] Func<Rect, Vector, Rect> calculateNewBounds)
        {
            var lines = new BoundsAlignmentLines(newBounds.ToSlideRect(BoardState));

            // Closeness of the horizontal match; the vertical match must be at least this close to
            // take over.
            var currentLevel = double.PositiveInfinity;

            #region 获取拖出量

            // 兼职完成下面这些事情：
            // · 记录可用的对齐线;
            // · 决定 lockedKey 变量的计算类型

            double targetWMove = 0, targetHMove = 0;
            // Whichever axis wins sets lockedKey and decides which dimension is kept after
            // snapping.
            AlignmentLine horizontalAlignmentLine = null, verticalAlignmentLine = null;
            // lockedKey = null，分别试探竖直水平线;
            // lockedKey = true，水平线优先于竖直线;
            // lockedKey = false，竖直线优先于水平线。
            bool? lockedKey = null;
            var alignments = new List<AlignmentLine>();

            var horizontalLine = getHorizontalLine(lines);
            var verticalLine = getVerticalLine(lines);

            if (horizontalLine != null) {
                var result = AlignLine(horizontalLine);
                if (result.IsAligned) {
                    horizontalAlignmentLine = result.Line;
                    currentLevel = result.CloseLevel;
                    // targetWMove holds the offset found from the horizontal line; the vector
                    // below uses it as the Y component.
                    targetWMove = horizontalAlignmentLine.Position - horizontalLine.Position;
                    lockedKey = true;
                }
            }

            if (verticalLine != null) {
                var result = AlignLine(verticalLine);
                // A tie in closeness favors the vertical line. A vertical match that is not close
                // enough leaves verticalAlignmentLine null.
                if (result.IsAligned && result.CloseLevel.LowerOrEqual(currentLevel)) {
                    verticalAlignmentLine = result.Line;
                    targetHMove = result.Line.Position - verticalLine.Position;
                    lockedKey = false;
                }
            }

            #endregion

            // targetHMove, from the vertical line, becomes X and targetWMove becomes Y.
            var vector = new SlideVector(targetHMove, targetWMove).ToVector(BoardState);

            var tResultBounds = calculateNewBounds(newBounds, vector);

            var pendingResultSize = tResultBounds.Size;
            // Two ratio-keeping candidates are derived, one from the snapped height and one from
            // the snapped width. For example, old 100 by 50 with a result of 120 by 66 gives 132
            // by 66 from the height factor 1.32, and 120 by 60 from the width factor 1.2.
            var desiredHeight = tResultBounds.Height/oldBounds.Height;
            var desiredVerticalPendingVector = new Size(oldBounds.Width*desiredHeight, tResultBounds.Height);

            var desiredWidth = tResultBounds.Width/oldBounds.Width;
            var desiredHorizontalPendingVector = new Size(tResultBounds.Width, oldBounds.Height*desiredWidth);

            // true keeps the height-based size and draws the horizontal guides; false keeps the
            // width-based size and draws the vertical guides; null keeps the rebuilt size
            // unchanged and draws nothing.
            switch (lockedKey) {
                case true:
                    pendingResultSize = desiredVerticalPendingVector;
                    alignments.Add(horizontalAlignmentLine);
                    alignments.Add(new AlignmentLine(horizontalAlignmentLine.Position,
                        horizontalLine.RangeMin, horizontalLine.RangeMax,
                        horizontalLine.Type,
                        Orientation.Horizontal));
                    break;

                case false:
                    pendingResultSize = desiredHorizontalPendingVector;
                    alignments.Add(verticalAlignmentLine);
                    alignments.Add(new AlignmentLine(verticalAlignmentLine.Position,
                        verticalLine.RangeMin, verticalLine.RangeMax,
                        verticalLine.Type,
                        Orientation.Vertical));
                    break;
            }

            // When both edges matched and both candidates give the same size, the two snaps agree,
            // so the guides for both axes are drawn.
            if (horizontalAlignmentLine != null && verticalAlignmentLine != null &&
                desiredHorizontalPendingVector.Width.DoubleEquals(desiredVerticalPendingVector.Width) &&
                desiredHorizontalPendingVector.Height.DoubleEquals(desiredVerticalPendingVector.Height)) {
                alignments.Clear();
                alignments.Add(horizontalAlignmentLine);
                alignments.Add(new AlignmentLine(horizontalAlignmentLine.Position,
                    horizontalLine.RangeMin, horizontalLine.RangeMax,
                    horizontalLine.Type,
                    Orientation.Horizontal));
                alignments.Add(verticalAlignmentLine);
                alignments.Add(new AlignmentLine(verticalAlignmentLine.Position,
                    verticalLine.RangeMin, verticalLine.RangeMax,
                    verticalLine.Type,
                    Orientation.Vertical));
            }

            // -End 完成保持原始比例的对齐特殊处理 ---

            tResultBounds = new Rect(tResultBounds.TopLeft, pendingResultSize);

            // The rebuilt rectangle keeps its top-left corner and takes the chosen size. The same
            // per-axis fallback to the unsnapped bounds as in HandleScaleAlignments then applies
            // below MinSizeForScale.
            var width = tResultBounds.Width;
            var height = tResultBounds.Height;
            var left = tResultBounds.X;
            var top = tResultBounds.Y;
            if (double.IsInfinity(tResultBounds.Width) ||
                Math.Abs(width) < MinSizeForScale.Width) {
                left = newBounds.X;
                width = newBounds.Width;
                alignments.RemoveAll(x1 => x1.Orientation == Orientation.Vertical);
            }
            if (double.IsInfinity(tResultBounds.Height) ||
                Math.Abs(height) < MinSizeForScale.Height) {
                top = newBounds.Y;
                height = newBounds.Height;
                alignments.RemoveAll(x => x.Orientation == Orientation.Horizontal);
            }
            DrawAlignmentLines(alignments);
            newBounds = new Rect(left, top, width, height);

            // As for the plain corners, the delta is rebuilt from the original and final bounds.
            return TransformDelta.FromBounds(oldBounds, newBounds);
        }

        #endregion

        #endregion
    }
}
