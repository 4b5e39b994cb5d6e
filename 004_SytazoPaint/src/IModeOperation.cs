/*
 * Base mode operation carrying the slide the mode currently works on.
 */
namespace Sytazo.Paint
{
    public interface IModeOperation
    {
        /// <summary>
        /// 记录模式内的当前Slide
        /// </summary>
        Slide CurrentSlide { get; set; }
    }
}
