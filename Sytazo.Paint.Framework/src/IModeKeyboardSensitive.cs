/*
 * Exposes the keyboard modifier keys that a mode currently sees.
 */
using System.Windows.Input;

namespace Sytazo.Paint.Framework
{
    public interface IModeKeyboardSensitive
    {
        ModifierKeys Modifiers { get; }
    }
}
