/*
 * Holds a settable current mode and switches mode handling on and off.
 */
using JetBrains.Annotations;

namespace Sytazo.Paint.Framework
{
    public interface IModeController
    {
        Mode CurrentMode { get; set; }

        void SwitchOn();

        void SwitchOff();
    }
}
