namespace Sytazo.Paint
{
    /// <summary>
    /// 阴影效果类型
    /// </summary>
    public enum ShadowType
    {
        //右上方
        PerspectiveRightUp,
        //左上方
        PerspectiveLeftUp,
        //右下方
        PerspectiveRightDown,
        //左下方
        PerspectiveLeftDown,
        //下方
        PerspectiveDown,
        //全包围
        Arround,
        //全包围偏右下方
        Arround135,
        //全包围偏左下方
        Arround225,
        //全包围偏上方
        Arround180,
        //无透视
        None
    }
}
