/*
 * Pairs a drawing Mode with the device event it applies to.
 */
using Sytazo.js;
using Sytazo.Windows;
namespace Sytazo.Paint
{
    public class DeviceArgs2
    {
        public Mode Mode { get; set; }
        public DeviceEventArgs DeviceEventArgs { get; set; }
    }
}
