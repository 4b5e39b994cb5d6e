namespace Sytazo.Paint.Inks;

/// <summary>
/// 魔术笔迹的信息
/// </summary>
public class MagicStrokeInfo
{
    #region 构造方法与字段

    /// <summary>
    /// 构造魔术笔的实例
    /// </summary>
    /// <param name="strokeType">魔术笔类型</param>
    /// <param name="type">笔划类型</param>
    /// <param name="scale">笔划缩放</param>
    public MagicStrokeInfo(InkType strokeType, System.Type type, double scale = 1)
    {
        // Scale must be strictly positive; zero or a negative value throws.
        if (scale <= 0)
        {
            throw new ArgumentException($"{scale}必须为正");
        }
        _strokeType = strokeType;
        _type = type;
        _scale = scale;
    }

    private readonly double _scale;
    private readonly Type _type;

    private readonly InkType _strokeType;

    #endregion 构造方法与字段

    /// <summary>
    /// 缩放
    /// </summary>
    public double Scale => _scale;

    /// <summary>
    /// 笔划种类
    /// </summary>
    public Type Type => _type;

    /// <summary>
    /// 笔迹类型
    /// </summary>
    public InkType StrokeType => _strokeType;
}
