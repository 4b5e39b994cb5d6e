/*
 * Names two brush styles: an accent style and a rotation-origin style.
 */
namespace Sytazo.Paint
{
    public enum BrushStyle
    {
        //重音
        Accent,

        //旋转中心点
        RotateOrigin,
    }
}
