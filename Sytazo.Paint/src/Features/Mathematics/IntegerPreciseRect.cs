using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Sytazo.Paint.Features.Mathematics;

/// <summary>
/// 定义一个整数版本的矩形，可以精准计算放大倍数后的矩形区域
/// </summary>
public readonly struct IntegerPreciseRect
{
    /// <summary>
    /// The cast to int truncates toward zero, so negative coordinates round up while positive ones
    /// round down; 10.7 at scale 1.5 becomes 16, not 16.05, and -1.2 at scale 1 becomes -1.
    /// </summary>
    public IntegerPreciseRect(Rect rect, double scale)
    {
        _Scale = scale;
        // Each field is truncated separately, so Right can land one pixel away from the truncated
        // value of rect.Right * scale.
        _X = (int) (rect.X * scale);
        _Y = (int) (rect.Y * scale);
        _Width = (int) (rect.Width * scale);
        _Height = (int) (rect.Height * scale);
    }

    /// <summary>
    /// 使用原始结构构造整数矩形，它已经是放大后的矩形了
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="width"></param>
    /// <param name="height"></param>
    /// <param name="scale"></param>
    public IntegerPreciseRect(int x, int y, int width, int height, double scale)
    {
        _Scale = scale;
        _X = x;
        _Y = y;
        _Width = width;
        _Height = height;
    }

    private readonly double _Scale;

    /// <summary>
    /// 当前倍数
    /// </summary>
    public double Scale => _Scale;

    private readonly int _X;

    /// <summary>
    /// X 坐标
    /// </summary>
    public int X => _X;

    private readonly int _Y;

    /// <summary>
    /// Y 坐标
    /// </summary>
    public int Y => _Y;

    private readonly int _Width;

    /// <summary>
    /// 宽度
    /// </summary>
    public int Width => _Width;

    private readonly int _Height;

    /// <summary>
    /// 高度
    /// </summary>
    public int Height => _Height;

    /// <summary>
    /// 左侧 X 坐标（与 InkStroke 保持一致）
    /// </summary>
    public int Left => _X;

    /// <summary>
    /// 上侧 Y 坐标（与 InkStroke 保持一致）
    /// </summary>
    public int Top => _Y;

    /// <summary>
    /// 右侧 X 坐标（与 InkStroke 保持一致）
    /// </summary>
    public int Right => _X + _Width;

    /// <summary>
    /// 底侧 Y 坐标（与 InkStroke 保持一致）
    /// </summary>
    public int Bottom => _Y + _Height;

    /// <summary>
    /// 获取左侧位置
    /// </summary>
    /// <returns></returns>
    public IntegerPreciseDouble GetLeft() => new IntegerPreciseDouble(_X, _Scale);

    /// <summary>
    /// 获取顶部位置
    /// </summary>
    /// <returns></returns>
    public IntegerPreciseDouble GetTop() => new IntegerPreciseDouble(_Y, _Scale);

    /// <summary>
    /// 获取右侧位置
    /// </summary>
    /// <returns></returns>
    public IntegerPreciseDouble GetRight() => new IntegerPreciseDouble(_X + _Width, _Scale);

    /// <summary>
    /// 获取底部位置
    /// </summary>
    /// <returns></returns>
    public IntegerPreciseDouble GetBottom() => new IntegerPreciseDouble(_Y + _Height, _Scale);

    /// <summary>
    /// 获取左上角的坐标
    /// </summary>
    public IntegerPrecisePoint TopLeft => new IntegerPrecisePoint(_X, _Y, _Scale);

    /// <summary>
    /// 获取右上角的坐标
    /// </summary>
    public IntegerPrecisePoint TopRight => new IntegerPrecisePoint(_X + _Width, _Y, _Scale);

    /// <summary>
    /// 获取右下角的坐标
    /// </summary>
    public IntegerPrecisePoint BottomRight => new IntegerPrecisePoint(_X + _Width, _Y + _Height, _Scale);

    /// <summary>
    /// 获取左下角的坐标
    /// </summary>
    public IntegerPrecisePoint BottomLeft => new IntegerPrecisePoint(_X, _Y + _Height, _Scale);

    /// <summary>
    /// 获取当前X轴坐标
    /// </summary>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public IntegerPreciseDouble GetX() => new IntegerPreciseDouble(_X, _Scale);

    /// <summary>
    /// 获取当前Y轴坐标
    /// </summary>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public IntegerPreciseDouble GetY() => new IntegerPreciseDouble(_Y, _Scale);

    /// <summary>
    /// 获取宽度
    /// </summary>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public IntegerPreciseDouble GetWidth() => new IntegerPreciseDouble(_Width, _Scale);

    /// <summary>
    /// 获取高度
    /// </summary>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public IntegerPreciseDouble GetHeight() => new IntegerPreciseDouble(_Height, _Scale);

    /// <summary>
    /// The offset is in scaled integer units, not in the units of the source Rect; the scale is
    /// kept.
    /// </summary>
    internal IntegerPreciseRect Offset(int offsetX, int offsetY)
    {
        return new IntegerPreciseRect(X + offsetX, Y + offsetY, Width, Height, _Scale);
    }

    /// <summary>
    /// 转换为 <see cref="Rect"/>
    /// </summary>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public Rect ToRect()
    {
        // Each part is converted back through the scale, so the result can differ from the Rect
        // this was built from by up to one scaled pixel per field.
        return new Rect(GetX().ToDouble(), GetY().ToDouble(), GetWidth().ToDouble(), GetHeight().ToDouble());
    }

    public override bool Equals(object obj)
    {
        // Two rects with the same integers but different scales are never equal, because the scale
        // is compared exactly as a double.
        if (obj is not IntegerPreciseRect other)
            return false;
        return _Scale == other._Scale && _X == other._X && _Y == other._Y && _Width == other._Width && _Height == other._Height;
    }

    public override int GetHashCode()
    {
        // Combines every field compared in Equals, so equal values always give equal hash codes.
        var hashCode = -1706763614;
        hashCode = hashCode * -1521134295 + _Scale.GetHashCode();
        hashCode = hashCode * -1521134295 + _X.GetHashCode();
        hashCode = hashCode * -1521134295 + _Y.GetHashCode();
        hashCode = hashCode * -1521134295 + _Width.GetHashCode();
        hashCode = hashCode * -1521134295 + _Height.GetHashCode();
        return hashCode;
    }

    public override string ToString()
    {
        var rect = ToRect();
        // Prints the scaled integers first and the unscaled values in brackets; the invariant
        // culture keeps the decimal point the same on every locale.
        return $"{_X}, {_Y}, {_Width}, {_Height} ({rect.X.ToString(CultureInfo.InvariantCulture)}, {rect.Y.ToString(CultureInfo.InvariantCulture)}, {rect.Width.ToString(CultureInfo.InvariantCulture)}, {rect.Height.ToString(CultureInfo.InvariantCulture)})";
    }

    public static explicit operator Rect(IntegerPreciseRect point)
    {
        return point.ToRect();
    }

    public static bool operator ==(IntegerPreciseRect left, IntegerPreciseRect right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(IntegerPreciseRect left, IntegerPreciseRect right)
    {
        return !(left == right);
    }
}
