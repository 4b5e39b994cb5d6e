using System.Windows;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Inks;

/// <summary>
/// 和笔擦除有关的路由事件参数
/// </summary>
public class InkErasingRoutedEventArgs : ErasingRoutedEventArgs
{
    /// <summary>
    /// Both values are set once in the constructor and exposed read-only. They may be null when the
    /// caller passes null.
    /// </summary>
    private readonly Slide _attachedSlide;
    private readonly EraserHandler _currentEraser;

    /// <summary>
    /// 初始化 InkErasingRoutedEventArgs 的新实例
    /// </summary>
    /// <param name="routedEvent"> 与此 RoutedEventArgs 实例关联的 RoutedEvent。 </param>
    /// <param name="attachedSlide"> 当前擦除器橡皮擦所在的画布 </param>
    /// <param name="currentEraser"> 当前橡皮擦。 </param>
    public InkErasingRoutedEventArgs(RoutedEvent routedEvent, Slide attachedSlide, EraserHandler currentEraser) : base(
        routedEvent)
    {
        // Without a source argument, the source is left for the routed event system to fill in
        // when the event is raised.
        _attachedSlide = attachedSlide;
        _currentEraser = currentEraser;
    }

    /// <summary>
    /// 初始化 InkErasingRoutedEventArgs 的新实例。
    /// </summary>
    /// <param name="routedEvent"> 与此 RoutedEventArgs 实例关联的 RoutedEvent。 </param>
    /// <param name="source"> 此事件的原始引发源。 请注意，此源不一定是侦听实际路由事件的对象。 </param>
    /// <param name="attachedSlide"> 当前擦除器橡皮擦所在的画布 </param>
    /// <param name="currentEraser"> 当前橡皮擦。 </param>
    public InkErasingRoutedEventArgs(RoutedEvent routedEvent, object source, Slide attachedSlide,
        EraserHandler currentEraser) : base(routedEvent, source)
    {
        _attachedSlide = attachedSlide;
        _currentEraser = currentEraser;
    }

    /// <summary>
    /// 当前橡皮擦触发时所在的画布 <see cref="Slide"/> 实例
    /// </summary>
    public Slide AttachedSlide => _attachedSlide;

    /// <summary>
    /// 获取该次笔墨擦除事件的橡皮擦处理器
    /// </summary>
    public EraserHandler CurrentEraser => _currentEraser;
}
