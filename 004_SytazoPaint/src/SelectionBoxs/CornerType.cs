/*
 * Selection box handle positions whose values are angles in degrees, clockwise from the top:
 * CenterTop is 0, RightTop 45, CenterRight 90, RightBottom 135 and so on, while None is -1.
 */
namespace Sytazo.Paint.SelectionBoxs
{
    /// <summary>
    /// 		left|		|right
    /// 	  ------------------------
    ///			1	|	3	|	2	|
    /// 	------------------------
    ///			5	|	4	|	6	|	
    /// 	------------------------
    ///			8	|	7	| 	9	|
    /// ----------------------------------
    /// </summary>
    public enum CornerType
    {
        LeftTop = 315,
        RightTop = 45,
        LeftBottom = 225,
        RightBottom = 135,
        CenterTop = 0,
        CenterLeft = 270,
        CenterRight = 90,
        CenterBottom = 180,
        None = -1
    }
}
