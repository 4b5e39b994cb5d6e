/*
 * Adapts one Element on a slide to IElementManipulationAdapter. Targets holds just that element,
 * manipulation events forward to the element's own events, and changes go through
 * ApplyElementTransform. NotifyStarted and NotifyCompleted must bracket a manipulation as a pair,
 * because key events on the slide are suspended at the start and resumed at completion. Both
 * snapshot the element's transformed bounds and rotation into Bounds and Rotation. The slide's
 * first selection operator is told of the start and the end only when its selection overlaps the
 * elements involved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Features.Actions;
using Sytazo.Paint.Features.Settings;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Framework.SelectionBoxs;
using Sytazo.Windows.Mathematics.Geometries;

namespace Sytazo.Paint.Features.Transformation.Manipulation;

public class ElementManipulationAdapter : IElementManipulationAdapter
{
    private readonly Slide _Slide;
    private readonly Element _Element;
    private readonly IReadOnlyList<Element> _Targets;
    private Rect _ManipulationStartBounds;
    private double _ManipulationStartRotation;

    public ElementManipulationAdapter([NotNull] Slide slide, [NotNull] Element element)
    {
        _Slide = slide;
        _Element = element;
        // A single-element array, so Targets always has exactly one entry: the adapted element.
        _Targets = new Element[] { element };
    }

    public IInputElement EventContainer => null;

    public object EventSender => _Element;

    public IReadOnlyList<Element> Targets => _Targets;

    public Rect Bounds
    {
        get => _ManipulationStartBounds;
        private set => _ManipulationStartBounds = value;
    }

    public double Rotation
    {
        get => _ManipulationStartRotation;
        private set => _ManipulationStartRotation = value;
    }

    public void Apply(Func<Rect, double, Tuple<Rect, double>> apply, Func<PermittedTransforms, Tuple<ManipulationDelta, Point>> applyRender)
    {
        ApplyElementTransform(_Element, apply, applyRender);
    }

    public void AlignAngle(Action<double, Action<double>> align)
    {
        // The aligner receives the current transformed rotation and a callback that rotates by the
        // difference; for example, a current angle of 30 aligned to 45 gives toRotate = 15.
        align(_Element.TransformedRotation(), angle =>
        {
            var toRotate = angle - _Element.TransformedRotation();

            ApplyElementTransform(_Element, (bounds, rotation) => new Tuple<Rect, double>(bounds, rotation + toRotate), _ =>
            {
                var center = Geometry2D.Center(_Element.TransformedBounds());

                // Scale (1,1) and default translation leave size and position alone, so the render
                // path applies only the 15-degree turn about the center of the transformed bounds.
                return new Tuple<ManipulationDelta, Point>(new ManipulationDelta(default, toRotate, new Vector(1, 1), default), center);
            });
        });
    }

    public bool IsSelected => _Element.GetIsSelected();

    public PermittedTransforms PermittedTransform => _Element.GetPermittedTransform();

    /// <summary>
    /// Locked elements and elements with PermittedTransforms.None both report false.
    /// </summary>
    public bool CanManipulate => !_Element.GetIsLocked() && _Element.GetPermittedTransform() != PermittedTransforms.None;

    public bool CanClone => _Element.GetCanClone();

    public void NotifyStarted(TransformRoutedEventArgs args)
    {
        _Slide.SuspendKeyEvents();
        Bounds = _Element.TransformedBounds();
        Rotation = _Element.TransformedRotation();
        // 通知选择操作已开始了
        var selectionOperator = _Slide.GetSelectionOperators().FirstOrDefault();
        // Comparing with true makes a missing selection operator count as no overlap instead of
        // throwing.
        if (selectionOperator?.SelectedElements.Intersect(args.TransformingElements).Any() == true)
        {
            selectionOperator.NotifyTransformStarted(new ManipulateStartRoutedEventArgs(args.Slide, args.TransformingElements));
        }
    }

    public void NotifyCompleted()
    {
        _Slide.ResumeKeyEvents();
        Bounds = _Element.TransformedBounds();
        Rotation = _Element.TransformedRotation();
        // 通知选择操作已经完成了
        var selectionOperator = _Slide.GetSelectionOperators().FirstOrDefault();
        // Completion checks the slide's current selection, not the elements passed at start, and
        // sends those elements in the end event.
        var selectedElements = _Slide.GetSelectedElements().ToArray();
        if (selectionOperator?.SelectedElements.Intersect(selectedElements).Any() == true)
        {
            var e = new ManipulateEndRoutedEventArgs(_Slide, selectedElements);
            selectionOperator.NotifyTransformCompleted(e);
            // Selection boxes are refreshed only when the operator was notified.
            _Slide.RefreshSelectionBoxes();
        }
    }

    public bool IsManipulationEnabled
    {
        get => (bool)_Element.GetValue(Element.IsManipulationEnabledProperty);
        set
        {
            // False clears the local value instead of storing false, so the property falls back to
            // whatever value it has without a local setting.
            if (value)
                _Element.SetValue(Element.IsManipulationEnabledProperty, true);
            else
                _Element.ClearValue(Element.IsManipulationEnabledProperty);
        }
    }

    public event EventHandler<ManipulationStartingEventArgs> ManipulationStarting
    {
        add => _Element.ManipulationStarting += value;
        remove => _Element.ManipulationStarting -= value;
    }

    public event EventHandler<ManipulationStartedEventArgs> ManipulationStarted
    {
        add => _Element.ManipulationStarted += value;
        remove => _Element.ManipulationStarted -= value;
    }

    public event EventHandler<ManipulationInertiaStartingEventArgs> ManipulationInertiaStarting
    {
        add => _Element.ManipulationInertiaStarting += value;
        remove => _Element.ManipulationInertiaStarting -= value;
    }

    public event EventHandler<ManipulationBoundaryFeedbackEventArgs> ManipulationBoundaryFeedback
    {
        add => _Element.ManipulationBoundaryFeedback += value;
        remove => _Element.ManipulationBoundaryFeedback -= value;
    }

    public event EventHandler<ManipulationDeltaEventArgs> ManipulationDelta
    {
        add => _Element.ManipulationDelta += value;
        remove => _Element.ManipulationDelta -= value;
    }

    public event EventHandler<ManipulationCompletedEventArgs> ManipulationCompleted
    {
        add => _Element.ManipulationCompleted += value;
        remove => _Element.ManipulationCompleted -= value;
    }

    /// <summary>
    /// Render transforms are used only when the board setting allows it and the element permits
    /// RenderTransform; otherwise bounds and rotation are changed directly.
    /// </summary>
    public static void ApplyElementTransform(Element element, Func<Rect, double, Tuple<Rect, double>> apply, Func<PermittedTransforms, Tuple<ManipulationDelta, Point>> applyRender)
    {
        var permitted = element.GetPermittedTransform();
        var settings = element.GetSettings<ElementBoardSettings>();
        // Both the board setting and the RenderTransform flag are needed for the matrix path;
        // otherwise the element's Bounds and Rotation are edited directly.
        if (settings.IsElementTransformEnabled && permitted.HasFlag(PermittedTransforms.RenderTransform))
        {
            TransformElement(element, permitted, applyRender);
        }
        else
        {
            TransformElement(element, permitted, apply);
        }
    }

    private static void TransformElement(Element element, PermittedTransforms permitted, Func<PermittedTransforms, Tuple<ManipulationDelta, Point>> apply)
    {
        // Both offsets stay zero, so the center returned by the callback is used unchanged.
        var centerOffsetX = 0d;
        var centerOffsetY = 0d;
        var (delta, center) = apply.Invoke(permitted);
        // 计算变换矩阵
        var matrix = default(Matrix);
        matrix.Translate(delta.Translation.X, delta.Translation.Y);
        matrix.ScaleAt(delta.Scale.X, delta.Scale.Y, center.X - centerOffsetX, center.Y - centerOffsetY);
        matrix.RotateAt(delta.Rotation, center.X - centerOffsetX, center.Y - centerOffsetY);
        // 应用变换矩阵
        var transform = element.Transform;
        // The new matrix is appended to the element's existing transform, and the result is
        // written back through the setter so the element receives it.
        transform.Append(matrix);
        element.Transform = transform;
    }

    private static void TransformElement(Element element, PermittedTransforms permitted, Func<Rect, double, Tuple<Rect, double>> apply)
    {
        // The callback gets the element's own Bounds and Rotation, not the transformed values that
        // Bounds and Rotation on this adapter hold.
        var (bounds, angle) = apply.Invoke(element.Bounds, element.Rotation);

        // CornerScale accepts the whole rectangle, while Translate alone keeps only its location;
        // for example, with only Translate, (20,15,200,100) applied to (10,10,100,50) yields
        // (20,15,100,50).
        if (permitted.HasFlag(PermittedTransforms.CornerScale))
        {
            element.Bounds = bounds;
        }
        else if (permitted.HasFlag(PermittedTransforms.Translate))
        {
            element.Bounds = new Rect(bounds.Location, element.Bounds.Size);
        }

        // Rotation is checked separately, so it can change alongside either bounds branch or on
        // its own.
        if (permitted.HasFlag(PermittedTransforms.Rotate))
        {
            element.Rotation = angle;
        }
    }
}
