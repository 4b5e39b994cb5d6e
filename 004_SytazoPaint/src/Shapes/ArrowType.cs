namespace Sytazo.Paint.Shapes
{
    /// <summary>
    /// 箭头类型
    /// </summary>
    public enum ArrowType
    {
        //无箭头
        None,
        //箭头
        Arrow
    }
}
