/*
 * Lists three sort behaviours: Asc, Desc and Src.
 */
namespace Sytazo.Paint.Table
{
    public enum SortBehaviour
    {
        Asc,
        Desc,
        Src
    }
}
