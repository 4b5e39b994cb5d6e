/*
 * Names a cell's side of a line: above, below, left, right or none.
 */
namespace Sytazo.Paint.Table
{
    /// <summary>
    /// 单元格相对于列线或者行线的位置
    /// </summary>
    public enum CellPosition
    {
        None,
        Top,
        Bottom,
        Left,
        Right
    }
}
