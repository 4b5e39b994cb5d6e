using System;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D;

/// <summary>
/// 三维操作器事件参数
/// </summary>
public class Manipulation3DEventArgs : EventArgs
{
    /// <summary>
    /// Manipulation Type
    /// </summary>
    private Manipulation3DType m_pType;

    /// <summary>
    /// The axis of current rotating/moving
    /// </summary>
    private Vector3D m_ptAxis;

    /// <summary>
    /// Delta:
    /// type is Rotating: rotate radian
    /// type is Moving: move path length
    /// </summary>
    private double m_dbDelta;

    /// <summary>
    /// The center point of rotating
    /// </summary>
    private Point3D m_ptCenter;

    /// <summary>
    /// Manipulation Type
    /// </summary>
    public Manipulation3DType Type
    {
        get => m_pType;
        set => m_pType = value;
    }

    /// <summary>
    /// Axis
    /// </summary>
    public Vector3D Axis
    {
        get => m_ptAxis;
        set => m_ptAxis = value;
    }

    /// <summary>
    /// Delta
    /// </summary>
    public double Delta
    {
        get => m_dbDelta;
        set => m_dbDelta = value;
    }

    /// <summary>
    /// The center point of rotating
    /// </summary>
    public Point3D Center
    {
        get => m_ptCenter;
        set => m_ptCenter = value;
    }

    /// <summary>
    /// Defaults: Translate along +X with zero delta, centred at the origin.
    /// </summary>
    public Manipulation3DEventArgs()
    {
        Center = new Point3D();
        Type = Manipulation3DType.Translate;
        Delta = 0;
        Axis = new Vector3D(1, 0, 0);
    }
}
