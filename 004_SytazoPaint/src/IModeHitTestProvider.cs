/*
 * Reports the slide and the element found by a mode's hit test.
 */
namespace Sytazo.Paint
{
    public interface IModeHitTestProvider
    {
        //获取碰撞的Slide
        Slide Slide { get; }
        //获取碰到的Element
        Element Element { get; }
    }
}
