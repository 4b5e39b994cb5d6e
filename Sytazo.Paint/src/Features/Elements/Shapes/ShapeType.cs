namespace Sytazo.Paint.Features.Elements.Shapes;

/// <summary>
/// 形状类型
/// </summary>
public enum ShapeType
{
    /// <summary>
    /// 未知图形
    /// </summary>
    UnKnown,

    /// <summary>
    /// 线段
    /// </summary>
    Line,

    /// <summary>
    /// 箭头线
    /// </summary>
    LineArrowEnd,

    /// <summary>
    /// 双向箭头线
    /// </summary>
    LineArrowStartEnd,

    /// <summary>
    /// 虚线
    /// </summary>
    DashLine,

    /// <summary>
    /// 矩形
    /// </summary>
    Rectangle,

    /// <summary>
    /// 圆角矩形
    /// </summary>
    RoundRectangle,

    /// <summary>
    /// 内切矩形标记
    /// </summary>
    RectangleMark,

    /// <summary>
    /// 圆形
    /// </summary>
    Circle,

    /// <summary>
    /// 扇形
    /// </summary>
    Fan,

    /// <summary>
    /// 弧形
    /// </summary>
    Sun,

    /// <summary>
    /// 月牙
    /// </summary>
    Moon,

    /// <summary>
    /// 三角形
    /// </summary>
    Triangle,

    /// <summary>
    /// 直角三角形
    /// </summary>
    RightTriangle,

    /// <summary>
    /// 平行四边形
    /// </summary>
    Rhomboid,

    /// <summary>
    /// 菱形
    /// </summary>
    Rhombus,

    /// <summary>
    /// 曲菱形
    /// </summary>
    CurveRhombus,

    /// <summary>
    /// 正多边形
    /// </summary>
    Polygon,

    /// <summary>
    /// 梯形
    /// </summary>
    Trapezoid,

    /// <summary>
    /// 箭头
    /// </summary>
    ArrowEnd,

    /// <summary>
    /// 两端箭头
    /// </summary>
    ArrowStartEnd,

    /// <summary>
    /// 燕尾
    /// </summary>
    ArrowSwallow,

    /// <summary>
    /// 弯曲箭头
    /// </summary>
    CurveArrow,

    /// <summary>
    /// 圆角气泡
    /// </summary>
    CircleBubble,

    /// <summary>
    /// 直角气泡
    /// </summary>
    RectangleBubble,

    /// <summary>
    /// 星型
    /// </summary>
    Star,

    /// <summary>
    /// 大括号
    /// </summary>
    Brace,

    /// <summary>
    /// 中括号
    /// </summary>
    Bracket,

    /// <summary>
    /// 旗帜
    /// </summary>
    Flag,

    /// <summary>
    /// 自由线
    /// </summary>
    FreeLine,

    /// <summary>
    /// 自由形状
    /// </summary>
    FreeShape,

    /// <summary>
    /// 心形
    /// </summary>
    Love,

    /// <summary>
    /// 云朵
    /// </summary>
    Cloud,

    /// <summary>
    /// 炸弹
    /// </summary>
    Bomb,

    /// <summary>
    /// 闪电
    /// </summary>
    Thunder,

    /// <summary>
    /// 对话框
    /// </summary>
    Bubble,

    /// <summary>
    /// 火
    /// </summary>
    Fire,

    /// <summary>
    /// 微笑脸
    /// </summary>
    SmilingFace,

    /// <summary>
    /// 勋章
    /// </summary>
    Medal,

    /// <summary>
    /// 滚动卷轴
    /// </summary>
    Scroll,

    /// <summary>
    /// 横幅
    /// </summary>
    Banner,

    /// <summary>
    /// 旋转箭头
    /// </summary>
    RotationArrow,

    /// <summary>
    /// 贝塞尔线
    /// </summary>
    BezierLine,

    /// <summary>
    /// 贝塞尔线双向箭头
    /// </summary>
    BezierLineArrowEnd
}
