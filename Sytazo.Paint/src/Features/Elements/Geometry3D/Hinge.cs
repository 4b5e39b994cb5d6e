/*
 * Holds the pivot point and rotation axis of one fold line, which CreateAnimation uses as the
 * rotation center and axis.
 */
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D;

public struct Hinge
{
    public Point3D Pivot { get; }
    public Vector3D Axis { get; }

    public Hinge(Point3D pivot, Vector3D axis)
    {
        Pivot = pivot;
        Axis = axis;
    }
}
