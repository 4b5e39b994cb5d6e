/*
 * Receives a tap on a selection as ModeInputEventArgs.
 */
namespace Sytazo.Paint.Framework
{
    public interface ISelectionTapping
    {
        void Tapped(ModeInputEventArgs e);
    }
}
