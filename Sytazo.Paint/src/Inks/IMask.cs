namespace Sytazo.Paint
{
    /// <summary>
    /// 可以被 <see cref="Inks.EraserMask"/> 像素擦除的元素：擦过的地方通过不透明度蒙版隐藏
    /// </summary>
    public interface IMask
    {
    }
}
