namespace Sytazo.Paint.Shapes
{
    public enum BezierType
    {
        /// <summary>
        /// BezierLine 拥有3个 Point
        /// </summary>
        Quadratic,
        /// <summary>
        /// BezierLine 拥有4个 Point
        /// </summary>
        Cubic,
        /// <summary>
        /// BezierLine 不具有 Point
        /// </summary>
        None,
    }
}
