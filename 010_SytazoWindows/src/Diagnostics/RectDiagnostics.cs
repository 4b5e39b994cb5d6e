using Sytazo.Windows.Mathematics;

namespace Sytazo.Windows.Diagnostics;

/// <summary>
/// 检查矩形是否可用于布局的扩展方法。
/// </summary>
public static class RectDiagnostics
{
    /// <summary>
    /// 判断矩形的位置或尺寸是否有 NaN。
    /// </summary>
    public static bool HasAnyNaN(this Rect rect)
        => double.IsNaN(rect.X) || double.IsNaN(rect.Y) || double.IsNaN(rect.Width) || double.IsNaN(rect.Height);

    /// <summary>
    /// 判断矩形是否为空，或宽和高都近似为 0。
    /// </summary>
    public static bool IsZeroSize(this Rect rect)
        => rect.IsEmpty || Nearly.Equals(rect.Width, 0) && Nearly.Equals(rect.Height, 0);
}
