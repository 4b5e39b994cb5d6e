namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 笔迹类型。
    /// </summary>
    public enum InkType
    {
        //画笔
        Pen,
        //图片画笔
        Image,
        //长城画笔
        Greatwall,
        //铁路画笔
        Railway,
        //河流画笔
        River,
        //其他
        Others
    }
}
