using System.Windows;
using Sytazo.Paint.Features.Elements.Shapes.Utils;

namespace Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Visitors;

/// <summary>
/// 这是一个路径语法访问器
/// </summary>
public interface IPathSyntaxVisitor
{
    /// <summary>
    /// 开始遍历路径语法
    /// </summary>
    void Start(in CommandContext context);

    /// <summary>
    /// 填充规则 Fill
    /// </summary>
    void F(in CommandContext context, bool isEvenOddOtherwiseNonzero);

    /// <summary>
    /// 移动到起点位置 Move
    /// </summary>
    void M(in CommandContext context, Point startPoint);

    /// <summary>
    /// 绘制直线 Line
    /// </summary>
    void L(in CommandContext context, Point endPoint);

    /// <summary>
    /// 绘制水平线 Horizontal
    /// </summary>
    void H(in CommandContext context, double x);

    /// <summary>
    /// 绘制垂直线 Vertical
    /// </summary>
    void V(in CommandContext context, double y);

    /// <summary>
    /// 绘制贝塞尔曲线 Curve
    /// </summary>
    void C(in CommandContext context, Point controlPoint1, Point controlPoint2, Point endPoint);

    /// <summary>
    /// 绘制贝塞尔曲线 Quadratic curve
    /// </summary>
    void Q(in CommandContext context, Point controlPoint, Point endPoint);

    /// <summary>
    /// 绘制贝塞尔曲线 Smooth Curve
    /// </summary>
    void S(in CommandContext context, Point controlPoint2, Point endPoint);

    /// <summary>
    /// 绘制贝塞尔曲线 Smooth Quadratic curve
    /// </summary>
    void T(in CommandContext context, Point endPoint);

    /// <summary>
    /// 绘制弧线或者椭圆 Arc
    /// </summary>
    void A(in CommandContext context, Size size, double rotationAngle, bool isLargeArc, bool isClockwise, Point endPoint);

    /// <summary>
    /// 结束一段路径命令 EndPath
    /// </summary>
    void Z(in CommandContext context);

    /// <summary>
    /// 遍历完成
    /// </summary>
    void Complete();
}
