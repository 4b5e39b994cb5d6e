/*
 * Carries board settings as the hardware-accelerated context and adds no members of its own.
 */
using Sytazo.Paint.Framework.Settings;

namespace Sytazo.Paint.Ink.HardwareAccelaratedInks
{
    public class HardwareAccelaratedContext : BoardSettings, IHardwareAccelaratedContext
    {
    }
}
