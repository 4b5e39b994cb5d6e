/*
 * Declares a single settable Thickness property of type double for implementing types.
 */
namespace Sytazo.Paint
{
    /// <summary>
    /// 获取与设置线状元素的粗细度。
    /// </summary>
    public interface IThickness
    {
        double Thickness { get; set; }
    }
}
