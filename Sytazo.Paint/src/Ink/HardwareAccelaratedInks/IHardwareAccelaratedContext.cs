namespace Sytazo.Paint.Ink.HardwareAccelaratedInks
{
    /// <summary>
    /// 硬件加速书写的上下文设置
    /// </summary>
    public interface IHardwareAccelaratedContext
    {
    }
}
