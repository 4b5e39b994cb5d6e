/*
 * Places a single child over the outline bounds of the slide's selected elements and keeps it
 * there. While a child is set, the host listens on the owning slide for transform start and
 * completion and for element bounds changes. It collapses during a transform, then shows again and
 * re-measures afterwards. It also re-measures on bounds changes that happen outside a transform.
 * Each arrange pass reads the selection bounds afresh.
 */
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Sytazo.Paint.Features.SelectionBoxs;

/// <summary>
/// Provides a Decorator which automatically arranges its child to the outline bounds of the selected elements, and hides it while transforming.
/// </summary>
internal class SelectionAttachmentHost : Decorator
{
    public SelectionAttachmentHost([NotNull] Slide slide)
    {
        _owner = slide ?? throw new ArgumentNullException(nameof(slide));
        // The handlers are created once and kept, so RemoveHandler receives the same delegates
        // that AddHandler registered.
        _transformStartedHandler = OnTransformStarted;
        _transformCompletedHandler = OnTransformCompleted;
        _boundsChangedHandler = OnBoundsChanged;
    }

    public Slide Owner => _owner;

    public override UIElement Child
    {
        get => base.Child;
        set
        {
            var oldChild = base.Child;
            base.Child = value;
            OnChildChanged(oldChild, base.Child);
        }
    }

    private void OnChildChanged(UIElement oldChild, UIElement newChild)
    {
        // Replacing one child with another removes the handlers before adding them again, so the
        // slide never holds two subscriptions from this host. Setting the child to null only
        // removes them.
        if (oldChild is not null)
        {
            Owner.RemoveHandler(Transformer.TransformStartedEvent, _transformStartedHandler);
            Owner.RemoveHandler(Transformer.TransformCompletedEvent, _transformCompletedHandler);
            Owner.RemoveHandler(Element.BoundsChanged2Event, _boundsChangedHandler);
        }

        if (newChild is not null)
        {
            Owner.AddHandler(Transformer.TransformStartedEvent, _transformStartedHandler);
            Owner.AddHandler(Transformer.TransformCompletedEvent, _transformCompletedHandler);
            Owner.AddHandler(Element.BoundsChanged2Event, _boundsChangedHandler);
        }
    }

    private void OnTransformStarted(object sender, TransformRoutedEventArgs e)
    {
        Visibility = Visibility.Collapsed;
    }

    private void OnTransformCompleted(object sender, TransformRoutedEventArgs e)
    {
        Visibility = Visibility.Visible;
        // Re-measuring here is needed because bounds changes were ignored while the transform ran.
        InvalidateMeasure();
    }

    private void OnBoundsChanged(object sender, ValueChangedRoutedEventArgs<Rect> e)
    {
        // During a transform the host is collapsed, so re-measuring waits for
        // OnTransformCompleted.
        if (!Transformer.GetTransformer(Owner).IsTransforming)
        {
            InvalidateMeasure();
        }
    }

    protected override Size MeasureOverride(Size constraint)
    {
        var child = Child;
        if (child is null) return new Size();

        // The child is measured with infinite space so it reports its natural size; its final
        // rectangle comes from the selection bounds in ArrangeOverride.
        child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
        return child.DesiredSize;
    }

    protected override Size ArrangeOverride(Size arrangeSize)
    {
        var child = Child;
        if (child is not null)
        {
            // The child is placed at the selection outline, not at the slot given to the host,
            // while the host itself takes the whole arrange size.
            child.Arrange(Owner.GetSelectedElements().GetOutlineExternalBounds(true));
        }

        return arrangeSize;
    }

    private readonly TransformRoutedEventHandler _transformStartedHandler;
    private readonly TransformRoutedEventHandler _transformCompletedHandler;
    private readonly ValueChangedRoutedEventHandler<Rect> _boundsChangedHandler;
    private readonly Slide _owner;
}
