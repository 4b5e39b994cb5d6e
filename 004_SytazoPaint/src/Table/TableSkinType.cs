/*
 * Lists five named table skins plus None.
 */
namespace Sytazo.Paint.Table
{
    public enum TableSkinType
    {
        Gray,
        Blue,
        Red,
        DarkBlue,
        Dark,
        None
    }
}
