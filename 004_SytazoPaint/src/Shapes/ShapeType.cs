namespace Sytazo.Paint.Shapes
{
    /// <summary>
    /// 图形的类型
    /// </summary>
    public enum ShapeType
    {
        /// <summary>
        /// 直线
        /// </summary>
        Line,

        /// <summary>
        /// 箭头直线
        /// </summary>
        LineArrowEnd,

        /// <summary>
        /// 双向箭头直线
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
        /// 圆形
        /// </summary>
        Circle,

        /// <summary>
        /// 等边三角形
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
        /// 五边形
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
        /// 双向箭头
        /// </summary>
        ArrowStartEnd,

        /// <summary>
        /// 燕尾箭头
        /// </summary>
        ArrowSwallow,

        /// <summary>
        /// 圆形泡泡
        /// </summary>
        CircleBubble,

        /// <summary>
        /// 矩形泡泡
        /// </summary>
        RectangleBubble,

        /// <summary>
        /// 五角星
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
        /// 自由曲线
        /// </summary>
        FreeLine,

        /// <summary>
        /// 自由图形
        /// </summary>
        FreeShape
    }
}
