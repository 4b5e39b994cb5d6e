/*
 * Describes an eraser view by mutable position, rotation, width and height, all as doubles.
 */
namespace Sytazo.Paint.Inks.HighPrecision.Erasing
{
    interface IEraserView
    {
        double X { get; set; }

        double Y { get; set; }

        double Rotation { get; set; }

        double Width { get; set; }

        double Height { get; set; }
    }
}
