namespace Sytazo.Paint
{
    /// <summary>
    /// 具有中断周期性绘制的UI对象。
    /// </summary>
    public interface IAdornerRender
    {
        /// <summary>
        /// 中断周期性绘制
        /// </summary>
        void InterruptRender();
    }
}
