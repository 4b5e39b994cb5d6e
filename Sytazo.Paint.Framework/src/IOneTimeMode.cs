/*
 * One-time mode state: whether it is active, a settable automatic switch-off flag, and an explicit
 * end.
 */
using JetBrains.Annotations;

namespace Sytazo.Paint.Framework
{
    public interface IOneTimeMode
    {
        bool IsActive { get; }

        bool AutoSwitchOff { get; set; }

        void EndOneTimeMode();
    }
}
