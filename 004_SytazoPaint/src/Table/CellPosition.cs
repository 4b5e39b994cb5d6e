/*
 * Names a side of a table cell, with None meaning no side.
 */
namespace Sytazo.Paint.Table
{
    public enum CellPosition
    {
        None,
        Top,
        Bottom,
        Left,
        Right
    }
}
