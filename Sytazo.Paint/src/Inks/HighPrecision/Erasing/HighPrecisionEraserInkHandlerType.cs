namespace Sytazo.Paint.Inks.HighPrecision.Erasing
{
    /// <summary>
    /// The default value 0 selects the corner-radius rectangle eraser.
    /// </summary>
    public enum HighPrecisionEraserInkHandlerType
    {
        /// <summary> 圆角矩形擦 即 图形擦 </summary>
        CornerRadiusRectangleEraser,

        /// <summary> 圆形擦 </summary>
        CircleEraser
    }
}
