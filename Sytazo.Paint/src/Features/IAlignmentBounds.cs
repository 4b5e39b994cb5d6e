using System.Windows;

namespace Sytazo.Paint.Features;

/// <summary>
/// 需要被吸附元素可以实现这个接口，以返回自己的自定义对齐边界
/// </summary>
public interface IAlignmentBounds
{
    /// <summary>
    /// 获取一个吸附边界，用于检测的外部提供自己的所有边界
    /// </summary>
    /// <returns></returns>
    Rect GetAlignmentBounds();
}
