namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Curve order. None (2) means the curve is not a Bezier curve.
    /// </summary>
    public enum BezierType
    {
        /// <summary>
        /// 二阶
        /// </summary>
        Quadratic = 0,

        /// <summary>
        /// 三阶
        /// </summary>
        Cubic = 1,

        None = 2
    }
}
