/*
 * Plain holder for device and app details with no serialization attributes; its fields match those
 * of Header, plus a SessionId.
 */
namespace Briviro
{
    public class HardwareInfo
    {
        public string DeviceidMd5;
        public string SessionId;
        public string Appkey;
        public string AppVersion;
        public string Res;
        public string Os;
        public string Osbit;
        public string OsVersion;
        public string Cpu;
        public string RamSiz;
        public string Language;
        public string Timezone;
        public string Graphics;
    }
}
