namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Unlike BezierType there is no None member, and Arc takes the value 2.
    /// </summary>
    public enum CurveType
    {
        /// <summary>
        /// 二阶
        /// </summary>
        Quadratic = 0,

        /// <summary>
        /// 三阶
        /// </summary>
        Cubic = 1,

        /// <summary>
        /// 圆弧
        /// </summary>
        Arc = 2,
    }
}
