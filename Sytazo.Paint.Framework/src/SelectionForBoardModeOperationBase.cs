/*
 * Drives rubber-band and lasso selection on a slide and leaves the final choice of elements to
 * subclasses. OnInputStarting snapshots the current selection. OnDragStarted clears it and starts
 * the trace. OnDragDelta extends a touch lasso or a mouse/stylus rectangle and, when
 * IsSimulateEnabled is set, shows provisional selection boxes through a lazily created generator.
 * OnDragCompleted removes those boxes, merges the snapshot if Shift or Ctrl is held, and passes
 * the result to DragSelect. OnSwitchOn must run before any drag, because it creates the trace
 * renderer and the generator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework.SelectionBoxs;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 选择工具绑定于画板时使用的操作的基类
    /// </summary>
    public abstract class SelectionForBoardModeOperationBase : IModePrepareOperation, IModeOperation,
        IModeInputPrepareOperation, IModeTapOperation, IModeDragOperation
    {
        /// <summary>
        /// Lasso geometry built from touch positions only; it is reset at each drag start and used
        /// for hit testing.
        /// </summary>
        private readonly PolyLineGeometryBuilder _pathBoundBuilder;

        private bool _isSimulateEnabled;
        private Slide _currentSlide;
        private Lazy<ISelectionBoxGenerator> _selectionBoxGenerator;
        /// <summary>
        /// Taken at input start, because OnDragStarted clears the live selection; with Shift or
        /// Ctrl held it is merged back into the hit elements.
        /// </summary>
        private List<Element> _selectionSnapshot = new();
        /// <summary>
        /// Elements that had simulated boxes after the last SimulateSelect call; the next call
        /// diffs against it to find what to add or remove.
        /// </summary>
        private List<Element> _simulateSelected  = new();
        /// <summary>
        /// Kept in step with the boxes by SimulateSelect, and used as the final hit set when
        /// simulation is on; it is emptied after each drag completion.
        /// </summary>
        private List<Element> _simulatedElements = new();
        private SelectionTraceRenderer _traceRenderer;

        /// <summary>
        /// 拖动开始时的处理委托
        /// </summary>
        public EventHandler<SelectEventArgs> DragStartedEvent;

        /// <summary>
        /// 拖动过程中的处理委托
        /// </summary>
        public EventHandler<SelectEventArgs> DragDeltaEvent;

        /// <summary>
        /// 拖动完成时的处理委托
        /// </summary>
        public EventHandler<SelectEventArgs> DragCompletedEvent;

        /// <summary>
        /// 拖动取消时的处理委托
        /// </summary>
        public EventHandler<SelectEventArgs> DragCancelEvent;

        /// <summary>
        /// 初始化 <see cref="SelectionForBoardModeOperationBase"/> 类型的新实例
        /// </summary>
        protected SelectionForBoardModeOperationBase()
        {
            _pathBoundBuilder = new PolyLineGeometryBuilder(true);
        }

        /// <summary>
        /// 获取或设置指示是绘制模拟选择框的指示
        /// </summary>
        public bool IsSimulateEnabled { get => _isSimulateEnabled; set => _isSimulateEnabled = value; }

        /// <inheritdoc />
        public Slide CurrentSlide { get => _currentSlide; set => _currentSlide = value; }

        /// <inheritdoc />
        public void OnSwitchOn()
        {
            _selectionBoxGenerator = new Lazy<ISelectionBoxGenerator>(
                () =>
                {
                    ISelectionBoxGenerator generator = CurrentSlide.GetSelectionBoxGenerator();
                    // If the slide's generator supports simulation, its copy is used; if the
                    // generator lacks that interface or the copy is null, the slide's generator
                    // itself is used.
                    var simulatedGenerator = ( generator as ISimulatedSelectionBoxGenerator )
                       ?.GetSimulatedGeneratorCopy();
                    return simulatedGenerator ?? generator;
                }, LazyThreadSafetyMode.None);
            _traceRenderer = new SelectionTraceRenderer(CurrentSlide);
        }

        /// <inheritdoc />
        public void OnSwitchOff()
        {
            _traceRenderer?.Clear();
            _selectionBoxGenerator = null;
        }

        /// <inheritdoc />
        public void OnInputStarting(ModeInputEventArgs e)
        {
            _simulateSelected  = new List<Element>();
            // ToList copies the elements selected at this moment, so later selection changes do
            // not alter the snapshot.
            _selectionSnapshot = CurrentSlide.GetSelectedElements().ToList();
        }

        /// <inheritdoc />
        public void OnInputCompleted(ModeInputEventArgs e)
        {
        }

        /// <inheritdoc />
        public void OnTap(ModeInputEventArgs e)
        {
            if (e.VirtualType == VirtualDeviceType.Eraser)
            {
                return;
            }

            // With Shift or Ctrl held, a tap does nothing in this class.
            if (!WithShift && !WithCtrl)
            {
                TapSelect(e.Element);
                Tapped(e.Position, e.Type);
            }
        }

        /// <inheritdoc />
        public void OnDragStarted(ModeInputDragEventArgs e)
        {
            // From here the previous selection exists only in _selectionSnapshot.
            ClearSelection();
            _pathBoundBuilder.Reset();
            _traceRenderer.Start(e.Position);
            // Touch starts the lasso at the press point; other devices use a rectangle from
            // OriginPosition instead.
            if (e.Type == Sytazo.Windows.Input.DeviceType.Touch)
            {
                _pathBoundBuilder.Add(e.Position);
            }
        }

        /// <inheritdoc />
        public void OnDragDelta(ModeInputDragEventArgs e)
        {
            if (e.Type == Sytazo.Windows.Input.DeviceType.Touch)
            {
                _pathBoundBuilder.Add(e.Position);
                // The visible trace receives every stylus point of this event, while the lasso
                // geometry receives only the current position.
                _traceRenderer.AddTracePoints(e.GetStylusPoints().Select(x => x.ToPoint()));
            }
            else
            {
                _traceRenderer.SetRectEnd(e.Position);
            }

            // Without simulation no hit test runs during the drag; it runs once in
            // OnDragCompleted.
            if (!IsSimulateEnabled)
            {
                return;
            }

            IEnumerable<Element> hitElements;
            if (e.Type == Sytazo.Windows.Input.DeviceType.Touch)
            {
                hitElements = ElementHitTester.HitElements(CurrentSlide, _pathBoundBuilder.Geometry);
            }
            else
            {
                // Rect normalizes its two corners, so dragging up and left works: origin (50,50)
                // and position (20,10) give X=20, Y=10, width 30, height 40.
                var contentBound = new Rect(e.OriginPosition, e.Position);
                hitElements = ElementHitTester.HitElements(CurrentSlide, contentBound);
            }

            SimulateSelect(hitElements);
        }

        /// <inheritdoc />
        public void OnDragCompleted(ModeInputDragEventArgs e)
        {
            _traceRenderer.Clear();

            IEnumerable<Element> hitElements;
            if (IsSimulateEnabled)
            {
                // The provisional boxes are removed before the real selection is applied.
                _selectionBoxGenerator.Value.RemoveSelectionBoxes(CurrentSlide, _simulateSelected);
                // This refers to the live list that is cleared further down.
                hitElements = _simulatedElements;
            }
            else
            {
                if (e.Type == Sytazo.Windows.Input.DeviceType.Touch)
                {
                    hitElements = ElementHitTester.HitElements(CurrentSlide, _pathBoundBuilder.Geometry);
                }
                else
                {
                    var contentBound = new Rect(e.OriginPosition, e.Position);
                    hitElements = ElementHitTester.HitElements(CurrentSlide, contentBound);
                }
            }

            if (WithShift || WithCtrl)
            {
                // Union is lazy and reads the snapshot only when the result is enumerated.
                hitElements = hitElements?.Union(_selectionSnapshot).Distinct();
            }
            else
            {
                // The DragSelected hooks run only for a drag without Shift or Ctrl.
                if (e.Type == Sytazo.Windows.Input.DeviceType.Touch)
                {
                    DragSelected(_pathBoundBuilder.Geometry);
                }
                else
                {
                    var contentBound = new Rect(e.OriginPosition, e.Position);
                    DragSelected(contentBound);
                }
            }

            // ToArray must come before the two Clear calls, because hitElements may still be a
            // lazy sequence over _simulatedElements or _selectionSnapshot.
            Element[] elements = hitElements?.ToArray();
            _selectionSnapshot.Clear();
            _simulatedElements.Clear();
            DragSelect(elements ?? Array.Empty<Element>());
        }

        /// <inheritdoc />
        public void OnDragCanceled(ModeInputDragEventArgs e)
        {
            // A cancelled drag applies its selection exactly as a completed one does.
            OnDragCompleted(e);
        }


        private void SimulateSelect(IEnumerable<Element> elements)
        {
            // Materialized once, so the Except calls below do not rerun the hit test.
            elements = elements as ICollection<Element> ?? elements.ToArray();
            if (WithShift || WithCtrl)
            {
                elements = elements.Union(_selectionSnapshot).Distinct();
            }

            // A new list is made unless the sequence already is a List, so the stored set never
            // aliases _simulatedElements.
            var newSimulated = elements as List<Element> ?? elements.ToList();

            // Example: with {A,B} previously and {B,C} now, C is added and A removed, and
            // _simulatedElements goes from A,B through A,B,C to B,C.
            Element[] added = newSimulated.Except(_simulateSelected).ToArray();
            Element[] removed = _simulateSelected.Except(newSimulated).ToArray();

            if (added.Any())
            {
                _simulatedElements.AddRange(added);
                _selectionBoxGenerator.Value.AddSelectionBoxes(CurrentSlide, added);
            }

            if (removed.Any())
            {
                for (var i = 0; i < removed.Length; i++)
                {
                    _simulatedElements.Remove(removed[i]);
                }

                _selectionBoxGenerator.Value.RemoveSelectionBoxes(CurrentSlide, removed);
            }

            _simulateSelected = newSimulated;
        }

        /// <summary>
        /// 清除选择
        /// </summary>
        protected abstract void ClearSelection();

        /// <summary>
        /// 选择指定元素
        /// </summary>
        protected abstract void TapSelect(Element element);

        /// <summary>
        /// 选择指定的元素
        /// </summary>
        /// <param name="elements">要选择的元素集合</param>
        protected abstract void DragSelect(ICollection<Element> elements);

        /// <summary>
        /// 处理轻击操作
        /// </summary>
        /// <param name="position">操作点</param>
        /// <param name="deviceType">设备类型</param>
        protected virtual void Tapped(Point position, Sytazo.Windows.Input.DeviceType deviceType)
        {
        }

        /// <summary>
        /// 处理拖动操作选择的之后的操作
        /// </summary>
        protected virtual void DragSelected(Geometry containedGeometry)
        {
        }

        /// <summary>
        /// 处理拖动操作选择的之后的操作
        /// </summary>
        protected virtual void DragSelected(Rect containedBounds)
        {
        }

        /// <summary>
        /// 获取画板的 <see cref="System.Windows.Documents.AdornerLayer"/>
        /// </summary>
        public AdornerLayer AdornerLayer => AdornerLayer.GetAdornerLayer(Board.GetRenderSource(CurrentSlide));


        /// <summary>
        /// The modifier state is read at each call, not at input start, so pressing or releasing a
        /// key mid-drag changes later deltas and the completion.
        /// </summary>
        private static bool WithShift => Keyboard.Modifiers.HasFlag(ModifierKeys.Shift);
        private static bool WithCtrl => Keyboard.Modifiers.HasFlag(ModifierKeys.Control);
    }
}
