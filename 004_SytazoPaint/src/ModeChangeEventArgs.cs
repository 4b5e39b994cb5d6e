/*
 * Carries the old and new Mode of a mode change.
 */
namespace Sytazo.Paint
{
    public class ModeChangeEventArgs : ValueChangeEventArgs<Mode>
    {
        public ModeChangeEventArgs(Mode oldMode, Mode newMode) : base(oldMode, newMode)
        {
        }
    }
}
