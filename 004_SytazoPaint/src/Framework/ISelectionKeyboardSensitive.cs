/*
 * Hooks that receive key press and key release events while a selection is active, each in a
 * preview form and a normal form.
 */
using System.Windows.Input;

namespace Sytazo.Paint.Framework
{
    public interface ISelectionKeyboardSensitive
    {
        void OnKeyPress(KeyEventArgs e);
        void OnPreviewKeyPress(KeyEventArgs e);
        void OnKeyRelease(KeyEventArgs e);
        void OnPreviewKeyRelease(KeyEventArgs e);
    }
}
