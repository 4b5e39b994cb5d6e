/*
 * Holds a Mode together with the DeviceEventArgs that go with it.
 */
namespace Sytazo.Paint
{
    public class DeviceArgs2
    {
        public Mode Mode { get; set; }
        public DeviceEventArgs DeviceEventArgs { get; set; }
    }
}
