/*
 * Carries the old and new Mode when the mode changes.
 */
using System.Windows;

namespace Sytazo.Paint.Framework
{
    public class ModeChangeEventArgs : ValueChangeEventArgs<Mode>
    {
        public ModeChangeEventArgs(Mode oldMode, Mode newMode) : base(oldMode, newMode)
        {
        }
    }
}
