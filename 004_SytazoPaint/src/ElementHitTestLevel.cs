/*
 * Three levels deciding when an element takes part in hit testing.
 */
namespace Sytazo.Paint
{
    public enum ElementHitTestLevel
    {
        //正常
        Normal,
        //幻灯切换时允许
        Slide,
        //永远允许
        Always
    }
}
