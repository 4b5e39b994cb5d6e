/*
 * Holds a settable rectangle together with its rotation angle.
 */
using System.Windows;

namespace Sytazo.Paint.Framework.SelectionBoxs
{
    public interface ISlideLayeredOperator
    {
        Rect Bounds { get; set; }
        double Rotation { get; set; }
    }
}
