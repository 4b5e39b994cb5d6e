/*
 * NotConnected is the default zero value, followed by Unkown and the SP-prefixed types.
 */
namespace Sytazo.Paint.Inks.Hardware.SmartPen
{
    public enum SmartPenType
    {
        NotConnected,
        Unkown,
        SP01,
        SP05,
        SP05A,
        SP06,
        SP08
    }
}
