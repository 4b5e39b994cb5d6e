/*
 * Shared base for 3D manipulator groups. It holds a Target visual as a dependency property,
 * default per-axis brushes, and three manipulation events. A change of Target goes through the
 * static property callback to the virtual OnTargetChanged, which subclasses override. The
 * protected raisers re-raise each event with this object as sender, so a subclass can subscribe
 * them to its child handles' events and forward those as its own.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D;

/// <summary>
/// Base class for all kinds of manipulators
/// </summary>
public abstract class Manipulators : ModelVisual3D, IManipulators
{
    /// <summary>
    /// Every change of Target, including to or from null, reaches the instance-level
    /// OnTargetChanged through the static callback at the end of the class.
    /// </summary>
    public static readonly DependencyProperty TargetProperty =
        DependencyProperty.Register(nameof(Target), typeof(ModelVisual3D), typeof(Manipulators),
            new PropertyMetadata(null, OnTargetChanged));

    /// <summary>
    /// Backing delegates for the explicit event accessors below; they are invoked only by the
    /// protected raisers.
    /// </summary>
    private EventHandler<Manipulation3DEventArgs> ManipulationStartedEvent;
    private EventHandler<Manipulation3DEventArgs> ManipulationCompletedEvent;
    private EventHandler<Manipulation3DEventArgs> ManipulationDeltaEvent;
    
    protected readonly Brush DefaultBrushX = new SolidColorBrush(Color.FromArgb(255, 235, 99, 65));

    protected readonly Brush DefaultBrushY = new SolidColorBrush(Color.FromArgb(255, 103, 194, 85));

    protected readonly Brush DefaultBrushZ = new SolidColorBrush(Color.FromArgb(255, 84, 155, 235));

    protected readonly Brush DefaultBrushUniversal = Brushes.Transparent;

    public ModelVisual3D Target
    {
        get => (ModelVisual3D)GetValue(TargetProperty);
        set => SetValue(TargetProperty, value);
    }


    public event EventHandler<Manipulation3DEventArgs> ManipulationStarted
    {
        add => ManipulationStartedEvent += value;
        remove => ManipulationStartedEvent -= value;
    }

    public event EventHandler<Manipulation3DEventArgs> ManipulationCompleted
    {
        add => ManipulationCompletedEvent += value;
        remove => ManipulationCompletedEvent -= value;
    }

    public event EventHandler<Manipulation3DEventArgs> ManipulationDelta
    {
        add => ManipulationDeltaEvent += value;
        remove => ManipulationDeltaEvent -= value;
    }

    /// <summary>
    /// The incoming sender is ignored, so listeners always see this object as sender while the
    /// event args pass through unchanged.
    /// </summary>
    protected void OnManipulationStarted(object sender, Manipulation3DEventArgs e)
    {
        ManipulationStartedEvent?.Invoke(this, e);
    }

    protected void OnManipulationCompleted(object sender, Manipulation3DEventArgs e)
    {
        ManipulationCompletedEvent?.Invoke(this, e);
    }

    protected void OnManipulationDelta(object sender, Manipulation3DEventArgs e)
    {
        ManipulationDeltaEvent?.Invoke(this, e);
    }

    protected virtual void OnTargetChanged(ModelVisual3D oldTarget, ModelVisual3D newTarget)
    {
    }

    protected virtual void OnSizeChanged(Size3D oldSize, Size3D newSize)
    {
    }

    private static void OnTargetChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
        // Only this type and its subclasses own the property, so the cast holds; old and new
        // values are passed with "as" and may be null.
        var sender = (Manipulators)obj;
        sender.OnTargetChanged(args.OldValue as ModelVisual3D, args.NewValue as ModelVisual3D);
    }
}
