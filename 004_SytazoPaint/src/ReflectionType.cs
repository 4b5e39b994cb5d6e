namespace Sytazo.Paint
{
    /// <summary>
    /// 倒影效果类型
    /// </summary>
    public enum ReflectionType
    {
        //无倒影的全效果（全高）
        Reflection0Pt,
        //小距离（4px）
        Reflection4Pt,
        //中距离（8px）
        Reflection8Pt,
        //0px，半高
        Reflection0PtHalf,
        //4px，半高
        Reflection4PtHalf,
        //8px，半高
        Reflection8PtHalf,
        //0px，全高
        Reflection0PtAll,
        //4px，全高
        Reflection4PtAll,
        //8px，全高
        Reflection8PtAll,
        //无渐变
        None
    }
}
