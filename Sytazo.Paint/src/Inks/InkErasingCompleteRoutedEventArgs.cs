using System.Collections.Generic;
using System.Windows;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Inks;

/// <summary>
/// 笔擦除事件中擦除完成时的路由事件参数
/// </summary>
public class InkErasingCompleteRoutedEventArgs : InkErasingRoutedEventArgs
{
    /// <summary>
    /// These lists are stored by reference. If the caller later changes a list, event handlers see
    /// the change.
    /// </summary>
    private readonly IReadOnlyList<Element> _deleteInks;

    private readonly IReadOnlyList<Element> _newInks;

    /// <summary>
    /// 初始化 InkErasingCompleteRoutedEventArgs 的新实例
    /// </summary>
    /// <param name="routedEvent"> 与此 RoutedEventArgs 实例关联的 RoutedEvent。 </param>
    /// <param name="attachedSlide"> 当前擦除器橡皮擦所在的画布 </param>
    /// <param name="currentEraser"> 当前橡皮擦。 </param>
    /// <param name="deleteInks"> 在此次橡皮擦操作中被擦除的笔迹集合</param>
    /// <param name="newInks"> 在此次橡皮擦操作中新产生的笔迹集合</param>
    public InkErasingCompleteRoutedEventArgs(RoutedEvent routedEvent, Slide attachedSlide,
        EraserHandler currentEraser, IReadOnlyList<Element> deleteInks,
        IReadOnlyList<Element> newInks) : base(routedEvent, attachedSlide,
        currentEraser)
    {
        // Deleted inks include both partly and fully erased ones; a partly erased ink's remaining
        // strokes appear among the new inks.
        _deleteInks = deleteInks;
        _newInks = newInks;
    }

    /// <summary>
    /// 初始化 InkErasingCompleteRoutedEventArgs 的新实例。
    /// </summary>
    /// <param name="routedEvent"> 与此 RoutedEventArgs 实例关联的 RoutedEvent。 </param>
    /// <param name="source"> 此事件的原始引发源。 请注意，此源不一定是侦听实际路由事件的对象。 </param>
    /// <param name="attachedSlide"> 当前擦除器橡皮擦所在的画布 </param>
    /// <param name="currentEraser"> 当前橡皮擦。 </param>
    /// <param name="deleteInks"> 在此次橡皮擦操作中被擦除的笔迹集合</param>
    /// <param name="newInks"> 在此次橡皮擦操作中新产生的笔迹集合</param>
    public InkErasingCompleteRoutedEventArgs(RoutedEvent routedEvent, object source, Slide attachedSlide,
        EraserHandler currentEraser, IReadOnlyList<Element> deleteInks, IReadOnlyList<Element> newInks) : base(routedEvent, source,
        attachedSlide, currentEraser)
    {
        _deleteInks = deleteInks;
        _newInks = newInks;
    }

    /// <summary>
    /// 获取在此次橡皮擦操作中被擦除的笔迹集合，
    /// 包括被擦除了一部分的和被擦除完成的两种情况
    /// </summary>
    public IReadOnlyList<Element> DeleteInks => _deleteInks;

    /// <summary>
    /// 获取在此次橡皮擦操作中新产生的笔迹集合
    /// </summary>
    public IReadOnlyList<Element> NewInks => _newInks;
}
