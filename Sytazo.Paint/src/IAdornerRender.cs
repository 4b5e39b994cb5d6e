namespace Sytazo.Paint;

/// <summary>
/// 可中断的渲染
/// </summary>
public interface IAdornerRender
{
    /// <summary>
    /// 中断渲染
    /// </summary>
    void InterruptRender();
}
