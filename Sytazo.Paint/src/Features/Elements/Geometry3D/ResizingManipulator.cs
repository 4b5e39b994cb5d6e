/*
 * A single resize handle drawn as a cylinder with a sphere at its tip, pointing along Axis, whose
 * Length the user changes by dragging. On drag start it records the starting length, the pointer
 * position and the on-screen span between the handle base and a reference point. Each drag delta
 * projects the pointer travel onto that screen direction and scales the starting length by the
 * resulting ratio. Writing Length rebuilds the geometry and raises LengthChanged with the old and
 * new values; Radius and Thickness changes also rebuild the geometry.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D;

/// <summary>
/// 调节器
/// </summary>
public class ResizingManipulator : Manipulator
{
    /// <summary>
    /// Lower bound for the length ratio during a drag, so a drag can never shrink the handle below
    /// 2% of its starting length or make the length negative.
    /// </summary>
    double minRatio = 0.02d;
    /// <summary>
    /// Smallest on-screen distance, in pixels, between handle base and tip that a drag may produce;
    /// shorter results are not written to Length.
    /// </summary>
    double minPixelLength = 15d;

    public static readonly DependencyProperty RadiusProperty = DependencyProperty.Register(
        nameof(Radius), typeof(double), typeof(ResizingManipulator),
        new PropertyMetadata(0.07d, (o, args) =>
        {
            var manipulator = (ResizingManipulator)o;

            manipulator.UpdateVisual3DModel();
        }));

    public static readonly DependencyProperty ThicknessProperty = DependencyProperty.Register(
        nameof(Thickness), typeof(double), typeof(ResizingManipulator),
        new PropertyMetadata(0.015d, (o, args) =>
        {
            var manipulator = (ResizingManipulator)o;

            manipulator.UpdateVisual3DModel();
        }));

    public static readonly DependencyProperty LengthProperty = DependencyProperty.Register(
        nameof(Length), typeof(double), typeof(ResizingManipulator),
        new PropertyMetadata(2d, OnLengthChanged));

    private EventHandler<ValueChangeEventArgs<double>> LengthChangedEvent;

    public double MinRatio
    {
        get => minRatio;
        set => minRatio = value;
    }

    public double MinPixelLength
    {
        get => minPixelLength;
        set => minPixelLength = value;
    }

    public double Radius
    {
        get => (double)GetValue(RadiusProperty);
        set => SetValue(RadiusProperty, value);
    }

    public double Thickness
    {
        get => (double)GetValue(ThicknessProperty);
        set => SetValue(ThicknessProperty, value);
    }

    public double Length
    {
        get => (double)GetValue(LengthProperty);
        set => SetValue(LengthProperty, value);
    }

    /// <summary>
    /// Drag state filled by OnDragStarted. The nullable points are null when a projection fails,
    /// and OnDragDelta then does nothing.
    /// </summary>
    double v_initialLength, v_resizingDenominator;
    Point? v_initialSelfPosition, v_initialRelativePosition;
    Point v_pointerStartPosition;

    public event EventHandler<ValueChangeEventArgs<double>> LengthChanged
    {
        add => LengthChangedEvent += value;
        remove => LengthChangedEvent -= value;
    }

    protected override void OnDragStarted(Sytazo.Windows.Input.DeviceDragEventArgs e)
    {
        base.OnDragStarted(e);

        v_initialLength = Length;
        v_pointerStartPosition = e.GetPosition((IInputElement)ParentViewport);

        var model = Visual3DModel.Transform.Value;
        
        // Reference point one Length along local Y; for the Y axis only half the length is used.
        var relativePointPosition = new Point3D(Position.X, Position.Y + Length, Position.Z);
        if (Axis == new Vector3D(0, 1, 0))
            relativePointPosition = new Point3D(Position.X, Position.Y + Length / 2, Position.Z);

        // Both points go through the current model transform before projection, so the span
        // matches the handle as drawn on screen.
        v_initialSelfPosition = Project(model.Transform(Position));
        v_initialRelativePosition = Project(model.Transform(relativePointPosition));
        if(v_initialSelfPosition.HasValue && v_initialRelativePosition.HasValue)
        {
            // Pixel length of that span, used as the denominator that turns pointer travel into a
            // length ratio. It is not updated when either projection is null.
            double sclarZ = (v_initialRelativePosition.Value - v_initialSelfPosition.Value).Length;
            v_resizingDenominator = sclarZ;
        }
    }

    protected override void OnDragDelta(Sytazo.Windows.Input.DeviceDragEventArgs e)
    {
        // Runs only while this handle holds the pointer capture and both start projections
        // succeeded.
        if (Sytazo.Windows.Input.PointerInput.IsDeviceCaptured(this)
            && v_initialSelfPosition.HasValue && v_initialRelativePosition.HasValue)
        {
            // 计算位移量
            var currentPoint = e.GetPosition((IInputElement)ParentViewport);
            var pointDistance = (currentPoint - v_pointerStartPosition).Length;

            var relativeVector = v_initialRelativePosition.Value - v_initialSelfPosition.Value;
            var mouseMovement = currentPoint - v_pointerStartPosition;

            // After normalising, the dot product is the cosine between pointer travel and the
            // handle's screen direction, and times the distance it gives travel along that
            // direction. Example: with a denominator of 100 px, 50 px of travel straight along the
            // handle gives ratio 1.5, so the length becomes 1.5 times the start. 150 px the
            // opposite way gives -0.5, which is raised to MinRatio.
            relativeVector.Normalize();
            mouseMovement.Normalize();

            double dotProductOfMovement = relativeVector * mouseMovement;
            double scalarOfMovement = dotProductOfMovement * pointDistance;

            //计算移动比例
            double ratio = 1 + scalarOfMovement/v_resizingDenominator;
            // If the pointer has not moved, the zero vector normalises to NaN, and the step is
            // skipped.
            if (double.IsNaN(ratio))
            {
                return;
            }

            if (ratio < MinRatio)
            {
                ratio = MinRatio;
            }

            double length = ratio * v_initialLength;

            var model = Visual3DModel.Transform.Value;
            var projectedPosition0 = Project(model.Transform(Position));
            // The candidate length is checked in screen space along local Y before it is applied.
            // If it is too short on screen, Length keeps its value, but base.OnDragDelta still
            // runs.
            var projectedPosition1 = Project(model.Transform(Position + new Vector3D(0, length, 0)));

            if (projectedPosition0.HasValue && projectedPosition1.HasValue)
            {
                if((projectedPosition0.Value-projectedPosition1.Value).Length > minPixelLength)
                {
                    Length = length;
                }
            }

            base.OnDragDelta(e);
        }
    }

    protected override void UpdateVisual3DModel()
    {
        // Both spheres are centred at Length/2 on local Y. The second has twice the radius and a
        // transparent material, so it is not visible.
        var cylinder = new CylinderBuilder(this, Thickness, Length).ToSurface();
        var sphere = Model3DBuilder.BuildSphere(new Point3D(0, Length / 2, 0), Radius);
        var biggerSphere = Model3DBuilder.BuildSphere(new Point3D(0, Length / 2, 0), 2 * Radius);
        cylinder.Material = new DiffuseMaterial(Brush);
        cylinder.BackMaterial = null;
        sphere.Material = new DiffuseMaterial(Brush);
        sphere.BackMaterial = null;
        biggerSphere.Material = new DiffuseMaterial(System.Windows.Media.Brushes.Transparent);
        biggerSphere.BackMaterial = null;

        var model = new Model3DGroup
        {
            Children = new Model3DCollection
            {
                cylinder,
                sphere,
                biggerSphere,
            }
        };

        // The rotation carries local Y onto Axis. For Axis (1,0,0) the cross product is (0,0,-1)
        // and the angle is 90 degrees; for (0,0,1) they are (1,0,0) and 90 degrees.
        Vector3D axis = Vector3D.CrossProduct(new Vector3D(0, 1, 0), Axis);
        double angle = Vector3D.AngleBetween(new Vector3D(0, 1, 0), Axis);

        // The translation is applied before the rotation, so the sphere centre at Length/2 ends up
        // Length from the origin along Axis.
        model.Transform = new Transform3DGroup
        {
            Children = new Transform3DCollection
            {
                new TranslateTransform3D(new Vector3D(0, Length / 2, 0)),
                new RotateTransform3D(new AxisAngleRotation3D(axis, angle)),
            }
        };

        Visual3DModel = model;
    }

    private static void OnLengthChanged(DependencyObject obj, DependencyPropertyChangedEventArgs arg)
    {
        if (obj is ResizingManipulator sender)
        {
            // The geometry is rebuilt before listeners are told of the change, and the event
            // carries both the old and the new length.
            sender.UpdateVisual3DModel();
            sender.LengthChangedEvent?.Invoke(sender, new ValueChangeEventArgs<double>(
                (double)arg.OldValue, (double)arg.NewValue));
        }
    }
}
