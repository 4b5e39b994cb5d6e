using System.Windows;
namespace Sytazo.Paint.Features.Elements.Shapes.Utils;

/// <summary>
/// 路径生成访问器
/// </summary>
public interface IPathGeometryVisitor
{
    /// <summary>
    /// 开始遍历路径语法
    /// </summary>
    void Start();

    /// <summary>
    /// 填充规则 Fill
    /// </summary>
    void F(bool isEvenOddOtherwiseNonzero);

    /// <summary>
    /// 移动到起点位置 Move
    /// </summary>
    void M(Point startPoint);

    /// <summary>
    /// 绘制直线 Line
    /// </summary>
    void L(Point endPoint);

    /// <summary>
    /// 绘制贝塞尔曲线 Curve
    /// </summary>
    void C(Point controlPoint1, Point controlPoint2, Point endPoint);

    /// <summary>
    /// 绘制贝塞尔曲线 Quadratic curve
    /// </summary>
    void Q(Point controlPoint, Point endPoint);

    /// <summary>
    /// 绘制弧线或者椭圆 Arc
    /// </summary>
    void A(Size size, double rotationAngle, bool isLargeArc, bool isClockwise, Point endPoint);

    /// <summary>
    /// 结束一段路径命令 EndPath
    /// </summary>
    void Z();

    /// <summary>
    /// 遍历完成
    /// </summary>
    void Complete();
}
