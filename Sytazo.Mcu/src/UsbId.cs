namespace Sytazo.Mcu
{
    /// <summary>
    /// A USB HID device: its vendor and product ids, and for a device that was found, its key and path.
    /// </summary>
    public class UsbId
    {
        public UsbId(int vid, int pid) : this(vid, pid, string.Empty, string.Empty)
        {
        }

        public UsbId(int vid, int pid, string key, string deviceName)
        {
            Vid = vid;
            Pid = pid;
            Key = key;
            DeviceName = deviceName;
        }

        public int Vid { get; }

        public int Pid { get; }

        /// <summary>
        /// The device's id from its path, e.g. "vid_1ff7&amp;pid_0f50&amp;mi_00&amp;col03": interface (mi) and
        /// collection (col) tell the HID collections of one MCU apart.
        /// </summary>
        public string Key { get; }

        /// <summary>The device interface path, which CreateFile opens.</summary>
        public string DeviceName { get; }

        /// <summary>Whether both are the same kind of MCU: same vendor and product id.</summary>
        public bool IsSameMcu(UsbId other) => other != null && other.Vid == Vid && other.Pid == Pid;

        public override string ToString() => $"{Vid:X4}:{Pid:X4} {Key}";
    }
}
