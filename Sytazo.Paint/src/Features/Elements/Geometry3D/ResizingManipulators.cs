/*
 * Groups three ResizingManipulator handles, one per axis, into a box-resizing gizmo whose state is
 * the Size dependency property. Each child's LengthChanged becomes a new Size, with X and Z
 * lengths as half-extents and Y as the full height. Each Size change is pushed back into the
 * children by ApplySizeToManipulators and then announced through SizeChanged. Thickness and Radius
 * flow to every child through bindings, and the children's manipulation events are forwarded as
 * this object's own. The container holding the children copies the Target's Transform, so the
 * handles follow the target.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D;

/// <summary>
/// 调节器
/// </summary>
public class ResizingManipulators : Manipulators
{
    public static readonly DependencyProperty SizeProperty = DependencyProperty.Register(
        nameof(Size), typeof(Size3D), typeof(ResizingManipulators),
        new PropertyMetadata(new Size3D(1, 1, 1), OnSizeChanged));

    public static readonly DependencyProperty ThicknessProperty = DependencyProperty.Register(
        nameof(Thickness), typeof(double), typeof(ResizingManipulators),
        new PropertyMetadata(0.015));

    public static readonly DependencyProperty RadiusProperty = DependencyProperty.Register(
        nameof(Radius), typeof(double), typeof(ResizingManipulators),
        new PropertyMetadata(0.07));

    /// <summary>
    /// Shows or hides only the Z handle; the X and Y handles are not affected.
    /// </summary>
    public static readonly DependencyProperty IsZVisibileProperty = DependencyProperty.Register(
        nameof(IsZVisibile), typeof(bool), typeof(ResizingManipulators),
        new PropertyMetadata(true, OnIsZVisibleChanged));

    private EventHandler<ValueChangeEventArgs<Size3D>> SizeChangedEvent;

    /// <summary>
    /// Inner container for the three handles. Its Transform is bound to the Target's, while each
    /// handle's own Transform carries the Size-dependent vertical offset.
    /// </summary>
    private readonly ModelVisual3D m_pManipulators;
    private readonly ResizingManipulator m_pManipulatorX;
    private readonly ResizingManipulator m_pManipulatorY;
    private readonly ResizingManipulator m_pManipulatorZ;

    public Size3D Size
    {
        get => (Size3D)GetValue(SizeProperty);
        set => SetValue(SizeProperty, value);
    }

    public double Thickness
    {
        get => (double)GetValue(ThicknessProperty);
        set => SetValue(ThicknessProperty, value);
    }

    public double Radius
    {
        get => (double)GetValue(RadiusProperty);
        set => SetValue(RadiusProperty, value);
    }

    public bool IsZVisibile
    {
        get => (bool)GetValue(IsZVisibileProperty);
        set => SetValue(IsZVisibileProperty, value);
    }

    public event EventHandler<ValueChangeEventArgs<Size3D>> SizeChanged
    {
        add => SizeChangedEvent += value;
        remove => SizeChangedEvent -= value;
    }

    public ResizingManipulators()
    {
        var manipulatorX = new ResizingManipulator()
        {
            Axis = new Vector3D(1, 0, 0),
            Brush = DefaultBrushX,
        };

        var manipulatorY = new ResizingManipulator()
        {
            Axis = new Vector3D(0, 1, 0),
            Brush = DefaultBrushY,
        };

        var manipulatorZ = new ResizingManipulator()
        {
            Axis = new Vector3D(0, 0, 1),
            Brush = DefaultBrushZ,
        };

        m_pManipulatorX = manipulatorX;
        m_pManipulatorY = manipulatorY;
        m_pManipulatorZ = manipulatorZ;

        // These bindings use the default mode for properties registered without two-way metadata,
        // so values flow from this group to each child. Each change then rebuilds that child's
        // model through its property callback.
        BindingOperations.SetBinding(manipulatorX, ResizingManipulator.ThicknessProperty, new Binding(nameof(Thickness))
        {
            Source = this,
        });
        BindingOperations.SetBinding(manipulatorY, ResizingManipulator.ThicknessProperty, new Binding(nameof(Thickness))
        {
            Source = this,
        });
        BindingOperations.SetBinding(manipulatorZ, ResizingManipulator.ThicknessProperty, new Binding(nameof(Thickness))
        {
            Source = this,
        });

        BindingOperations.SetBinding(manipulatorX, ResizingManipulator.RadiusProperty, new Binding(nameof(Radius))
        {
            Source = this,
        });
        BindingOperations.SetBinding(manipulatorY, ResizingManipulator.RadiusProperty, new Binding(nameof(Radius))
        {
            Source = this,
        });
        BindingOperations.SetBinding(manipulatorZ, ResizingManipulator.RadiusProperty, new Binding(nameof(Radius))
        {
            Source = this,
        });

        m_pManipulators = new ModelVisual3D
        {
            Children =
            {
                manipulatorX,
                manipulatorY,
                manipulatorZ
            }
        };

        // A drag on any handle reaches Size through these handlers.
        manipulatorX.LengthChanged += OnLengthXChanged;
        manipulatorY.LengthChanged += OnLengthYChanged;
        manipulatorZ.LengthChanged += OnLengthZChanged;

        // The inherited raisers re-raise each child's events with this group as sender, so
        // listeners never see the individual handle.
        manipulatorX.ManipulationStarted += OnManipulationStarted;
        manipulatorY.ManipulationStarted += OnManipulationStarted;
        manipulatorZ.ManipulationStarted += OnManipulationStarted;

        manipulatorX.ManipulationCompleted += OnManipulationCompleted;
        manipulatorY.ManipulationCompleted += OnManipulationCompleted;
        manipulatorZ.ManipulationCompleted += OnManipulationCompleted;

        manipulatorX.ManipulationDelta += OnManipulationDelta;
        manipulatorY.ManipulationDelta += OnManipulationDelta;
        manipulatorZ.ManipulationDelta += OnManipulationDelta;

        // The group's only visual child is the container, so the handles render inside it.
        Children.Add(m_pManipulators);
    }

    protected override void OnTargetChanged(ModelVisual3D oldTarget, ModelVisual3D newTarget)
    {
        // SetBinding replaces any earlier Transform binding on the container, so only the newest
        // Target is followed.
        BindManipulatorsToTarget();
    }

    private void SetResizingZVisible(bool visible)
    {
        // When the Z handle is shown again, ApplySizeToManipulators runs so it picks up the
        // vertical offset it did not receive while hidden.
        m_pManipulatorZ.Visibility = visible ? Visibility.Visible : Visibility.Hidden;
        if (visible)
            ApplySizeToManipulators();
    }

    private void BindManipulatorsToTarget()
    {
        // The binding follows the Transform property on Target, so later changes to the target's
        // transform move the handles too.
        var transformBinding = new Binding(nameof(Transform)) { Source = Target };
        BindingOperations.SetBinding(m_pManipulators, ModelVisual3D.TransformProperty, transformBinding);
    }

    public void ApplySizeToManipulators()
    {
        // The X and Z handles span half the size, and Y spans the full height. For example, Size
        // (2, 3, 4) gives lengths 1, 3 and 2.
        var resizingXRadius = Size.X / 2;
        // The tolerance check ends the feedback loop. When a drag sets a child's Length, its
        // handler sets Size, and this method then finds that child already at the value and leaves
        // it alone.
        if (!Sytazo.Windows.Mathematics.Nearly.Equals(m_pManipulatorX.Length, resizingXRadius, 0.00001))
            m_pManipulatorX.Length = resizingXRadius;

        if (!Sytazo.Windows.Mathematics.Nearly.Equals(m_pManipulatorY.Length, Size.Y, 0.00001))
            m_pManipulatorY.Length = Size.Y;

        var resizingZRadius = Size.Z / 2;
        if (!Sytazo.Windows.Mathematics.Nearly.Equals(m_pManipulatorZ.Length, resizingZRadius, 0.00001))
            m_pManipulatorZ.Length = resizingZRadius;

        // Every handle is shifted half the height below the origin. The Z offset is only refreshed
        // while the Z handle is visible.
        m_pManipulatorX.Transform = new TranslateTransform3D(0, -Size.Y / 2, 0);
        m_pManipulatorY.Transform = new TranslateTransform3D(0, -Size.Y / 2, 0);
        if (IsZVisibile)
            m_pManipulatorZ.Transform = new TranslateTransform3D(0, -Size.Y / 2, 0); 
    }

    private void OnLengthXChanged(object sender, ValueChangeEventArgs<double> args)
    {
        // Doubling turns the X half-extent back into a full width; the other components are kept.
        Size = new Size3D(args.NewValue * 2, Size.Y, Size.Z);
    }

    private void OnLengthYChanged(object sender, ValueChangeEventArgs<double> args)
    {
        // The Y handle length is the full height, so it is copied unchanged.
        Size = new Size3D(Size.X, args.NewValue, Size.Z);
    }

    private void OnLengthZChanged(object sender, ValueChangeEventArgs<double> args)
    {
        // Same doubling as for X: a Z length of 0.75 gives a depth of 1.5.
        Size = new Size3D(Size.X, Size.Y, args.NewValue * 2);
    }

    private static void OnSizeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
        if (!(obj is ResizingManipulators sender))
        {
            return;
        }

        // The children are updated before SizeChanged fires, so listeners see handles that already
        // match the new size.
        sender.ApplySizeToManipulators();

        sender.SizeChangedEvent?.Invoke(sender, new ValueChangeEventArgs<Size3D>(
            (Size3D)e.OldValue, (Size3D)e.NewValue));
    }

    private static void OnIsZVisibleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
        if (obj is not ResizingManipulators sender)
            return;

        // The new value is passed straight through; showing the Z handle also re-applies the
        // current Size.
        sender.SetResizingZVisible((bool)e.NewValue);
    }
}
