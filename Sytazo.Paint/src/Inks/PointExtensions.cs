using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Inks;

/// <summary>
/// 点相关的工具
/// </summary>
public static class PointExtensions
{
    /// <summary>
    /// 计算线段的中点
    /// </summary>
    /// <param name="point1"></param>
    /// <param name="point2"></param>
    /// <returns></returns>
    public static Point CalcCenterPoint(Point point1, Point point2)
    {
        return new Point((point1.X + point2.X) / 2, (point1.Y + point2.Y) / 2);
    }

    /// <summary>
    /// 得到线段中点向两个垂直方向报错的点
    /// </summary>
    /// <param name="point1">端点1</param>
    /// <param name="point2">端点2</param>
    /// <param name="length">延长的长度</param>
    /// <returns></returns>
    public static Point CalcCenterVerticalPoint(Point point1, Point point2, double length)
    {
        // A zero-length segment gives a zero vector, and Normalize then yields NaN coordinates.
        var oV = point2 - point1;
        var middle = CalcCenterPoint(point1, point2);

        // 垂直并逆时针旋转90度
        var normalV = new Vector(oV.Y, -oV.X);
        normalV.Normalize();
        // The result lies length units from the midpoint; a negative length gives the opposite
        // side.
        return middle + normalV * length;
    }

    /// <summary>
    /// 得到线段中点向两个垂直方向报错的点
    /// </summary>
    /// <param name="point1">端点1</param>
    /// <param name="point2">端点2</param>
    /// <param name="length">延长的长度</param>
    /// <returns></returns>
    public static Point CalcCenterVerticalIntegerPoint(Point point1, Point point2, double length)
    {
        return IntegerPoint(CalcCenterVerticalPoint(point1, point2, length));
    }

    /// <summary>
    /// 计算以端点2为中心，垂直向外延申的点
    /// </summary>
    /// <param name="point1"></param>
    /// <param name="point2"></param>
    /// <param name="length"></param>
    /// <returns></returns>
    public static Point CalcEndVerticalPoint(Point point1, Point point2, double length)
    {
        var oV = point2 - point1;
        // 垂直并逆时针旋转90度
        var normalV = new Vector(oV.Y, -oV.X);
        normalV.Normalize();
        return point2 + normalV * length;
    }

    /// <summary>
    /// 计算以端点2为中心，垂直向外延申的点
    /// </summary>
    /// <param name="point1"></param>
    /// <param name="point2"></param>
    /// <param name="length"></param>
    /// <returns></returns>
    public static Point CalcEndVerticalIntegerPoint(Point point1, Point point2, double length)
    {
        return IntegerPoint(CalcEndVerticalPoint(point1, point2, length));
    }

    /// <summary>
    /// 计算端点位置垂直的两边的点
    /// </summary>
    /// <param name="point1"></param>
    /// <param name="point2">端点</param>
    /// <param name="width">垂直延申的量（等于0是中轴）</param>
    /// <returns></returns>
    public static Point[] CalcEndSidePoints(Point point1, Point point2, double width)
    {
        var oV = point2 - point1;

        // 垂直并逆时针旋转90度
        var normalV = new Vector(oV.Y, -oV.X);
        normalV.Normalize();
        // The two points lie on either side of point2, each width away, so they are 2*width apart.
        return new[]
        {
            point2 + normalV * width,
            point2 - normalV * width
        };
    }

    /// <summary>
    /// 计算整数端点位置垂直的两边的点
    /// </summary>
    /// <param name="point1"></param>
    /// <param name="point2">端点</param>
    /// <param name="width">垂直延申的量</param>
    /// <returns></returns>
    public static Point[] CalcEndSideIntegerPoints(Point point1, Point point2, double width)
    {
        var points = CalcEndSidePoints(point1, point2, width);

        return new[]
        {
            IntegerPoint(points[0]),
            IntegerPoint(points[1])
        };
    }

    /// <summary>
    /// 计算端点位置垂直的两边的点 
    /// </summary>
    /// <param name="point1">线段端点</param>
    /// <param name="point2">线段端点</param>
    /// <param name="height"></param>
    /// <returns></returns>
    public static Point[] CalcBothUpPoints(Point point1, Point point2, double height)
    {
        var oV = point2 - point1;
        // 垂直并逆时针旋转90度
        var normalV = new Vector(oV.Y, -oV.X);
        normalV.Normalize();
        // Both endpoints are shifted the same distance to the same side, giving a parallel
        // segment.
        return new[]
        {
            point1 + normalV * height,
            point2 + normalV * height
        };
    }

    /// <summary>
    /// 计算整数端点位置垂直的两边的点 
    /// </summary>
    /// <param name="point1">线段端点</param>
    /// <param name="point2">线段端点</param>
    /// <param name="height"></param>
    /// <returns></returns>
    public static Point[] CalcBothUpIntegerPoints(Point point1, Point point2, double height)
    {
        var points = CalcBothUpPoints(point1, point2, height);

        // 转换为整数
        return new[]
        {
            IntegerPoint(points[0]),
            IntegerPoint(points[1])
        };
    }

    /// <summary>
    /// 转换面数据结构为Geometry数据结构
    /// </summary>
    /// <param name="points"></param>
    /// <returns></returns>
    public static PathGeometry GeneratePathGeometry(params Point[] points) => GeneratePathGeometry((IList<Point>) points);

    /// <summary>
    /// 转换面数据结构为Geometry数据结构
    /// </summary>
    /// <param name="points"></param>
    /// <returns></returns>
    public static PathGeometry GeneratePathGeometry(IList<Point> points)
    {
        // Needs at least one point; the figure is closed, so the last point joins back to the
        // first.
        var pathFigure = new PathFigure
        {
            StartPoint = points[0], IsClosed = true,
        };
        foreach (var point in points.Skip(1))
        {
            pathFigure.Segments.Add(new LineSegment {Point = point,});
        }

        return new PathGeometry(new PathFigure[] {pathFigure});
    }

    /// <summary>
    /// 将点转换为整数
    /// </summary>
    /// <param name="point"></param>
    /// <returns></returns>
    public static Point IntegerPoint(Point point)
    {
        // The cast cuts toward zero, e.g. (2.7, -1.7) becomes (2, -1).
        return new Point((int) point.X, (int) point.Y);
    }
}
