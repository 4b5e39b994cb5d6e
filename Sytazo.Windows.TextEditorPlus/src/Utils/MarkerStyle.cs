namespace Sytazo.Windows.TextEditorPlus.Utils
{
    // ReSharper disable InconsistentNaming
    public enum MarkerStyle
    {
        /// <summary>
        /// None is 0, so default(MarkerStyle) means no marker.
        /// </summary>
        None = 0,
        Circle = 1,
        Rect = 2,
        Box = 3,
        Square = 4,
        LowerLatin = 5,
        UpperLatin = 6,
        Decimal = 7,
        Decimal1 = 8,
        Decimal2 = 9,
        Tick = 10
    }
    // ReSharper restore InconsistentNaming
}
