namespace Sytazo.Paint.Shapes
{
    /// <summary>
    /// 线条类型枚举
    /// </summary>
    public enum LineType
    {
        //无
        None,
        //常规线
        Normal,
        //虚线
        Dash,
        //单点虚线
        DotDash,
        //长虚线
        LongDash,
        //起始点箭头
        StartArrow,
        //结束点箭头
        EndArrow,
        //两端箭头
        DoubleArrow,
        //起始点小圆点
        StartDotArrow,
        //结束点小圆点
        EndDotArrow,
        //两端小圆点
        DoubleDotArrow
    }
}
