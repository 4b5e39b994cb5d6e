/*
 * Supplies the rectangle an object wants used for alignment.
 */
using System.Windows;
namespace Sytazo.Paint
{
    public interface IAlignmentBounds
    {
        Rect GetAlignmentBounds();
    }
}
