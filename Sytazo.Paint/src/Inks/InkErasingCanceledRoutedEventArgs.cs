using System.Windows;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Inks;

/// <summary>
/// 笔擦除事件中取消擦除时的路由事件参数
/// </summary>
public class InkErasingCanceledRoutedEventArgs : InkErasingRoutedEventArgs
{
    /// <summary>
    /// 初始化 InkErasingCanceledRoutedEventArgs 的新实例
    /// </summary>
    /// <param name="routedEvent"> 与此 RoutedEventArgs 实例关联的 RoutedEvent。 </param>
    /// <param name="attachedSlide"> 当前擦除器橡皮擦所在的画布 </param>
    /// <param name="currentEraser"> 当前橡皮擦。 </param>
    public InkErasingCanceledRoutedEventArgs(RoutedEvent routedEvent, Slide attachedSlide,
        EraserHandler currentEraser) : base(routedEvent, attachedSlide, currentEraser)
    {
    }

    /// <summary>
    /// 初始化 InkErasingCanceledRoutedEventArgs 的新实例。
    /// </summary>
    /// <param name="routedEvent"> 与此 RoutedEventArgs 实例关联的 RoutedEvent。 </param>
    /// <param name="source"> 此事件的原始引发源。 请注意，此源不一定是侦听实际路由事件的对象。 </param>
    /// <param name="attachedSlide"> 当前擦除器橡皮擦所在的画布 </param>
    /// <param name="currentEraser"> 当前橡皮擦。 </param>
    public InkErasingCanceledRoutedEventArgs(RoutedEvent routedEvent, object source, Slide attachedSlide,
        EraserHandler currentEraser) : base(routedEvent, source,
        attachedSlide, currentEraser)
    {
    }
}
