using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Features.Elements;

/// <summary>
/// 可删除的元素根接口
/// </summary>
public interface IElementRoot
{
    /// <summary>
    /// 根元素
    /// </summary>
    UIElement Root { get; }
    
    /// <summary>
    /// 删除根元素
    /// </summary>
    void RemoveRoot();

    /// <summary>
    /// 前景色
    /// </summary>
    Brush? Foreground { get; set; }
}
