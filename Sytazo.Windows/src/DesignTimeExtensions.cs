using System.ComponentModel;

namespace Sytazo.Core;

/// <summary>
/// 判断元素是否运行在设计器中。
/// </summary>
public static class DesignTimeExtensions
{
    /// <summary>
    /// 判断元素（通常是窗口）是否由 XAML 设计器创建。
    /// </summary>
    public static bool IsDesignTimeWindow(this DependencyObject element) => DesignerProperties.GetIsInDesignMode(element);
}
