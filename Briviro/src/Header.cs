/*
 * Device header sent with uploads. The constructor computes a device hash synchronously and
 * optionally starts the native crash SDK with that hash. It then queues the slower hardware
 * queries to the thread pool, so those fields stay null until the queued work finishes.
 */
using System.Globalization;
using System.Threading;
using System.Runtime.Serialization;

namespace Briviro
{
    [DataContract]
    public class Header
    {
        [DataMember(Order = 0, Name = "deviceid_md5")]
        public string DeviceidMd5;

        [DataMember(Order = 1, Name = "appkey")]
        public string Appkey;

        [DataMember(Order = 2, Name = "app_version")]
        public string AppVersion;

        [DataMember(Order = 3, Name = "res")]
        public string Res;

        [DataMember(Order = 4, Name = "os")]
        public string Os;

        [DataMember(Order = 5, Name = "osbit")]
        public string Osbit;

        [DataMember(Order = 6, Name = "os_version")]
        public string OsVersion;

        [DataMember(Order = 7, Name = "cpu")]
        public string CPU;

        [DataMember(Order = 8, Name = "ram_size")]
        public string RAMSiz;

        [DataMember(Order = 9, Name = "language")]
        public string Language;

        [DataMember(Order = 10, Name = "timezone")]
        public string Timezone;

        [DataMember(Order = 11, Name = "graphics")]
        public string Graphics;

        public Header(string appName, string appVersion, string appKey,bool isNeedCrashSdk=true)
        {
            // Info.Mac may be null, and null concatenates as empty, so without a MAC the hash
            // covers appName alone; the fixed string is used only if Md5Str itself returns null.
            DeviceidMd5 = Info.Md5Str(Info.Mac +appName) ??"9913fb755fc298e2c911c81b78ca9fc7"; 
            Appkey = appKey;  
            AppVersion = appVersion;
            if (isNeedCrashSdk)
            {
                // Must come after DeviceidMd5, Appkey and AppVersion are assigned, since the
                // struct takes their current values.
                CrashApi.InitSDK(Utils.AppPath.CrashInfoFolder,new CrashApi.AppInfo
                {
                    AppKey = Appkey,
                    DeviceID = DeviceidMd5,
                    Version = AppVersion
                }, CrashApi.BriviroDumpCallback);
            }
            // Runs after the constructor returns; a Header serialized before this completes
            // carries nulls for these fields.
            ThreadPool.QueueUserWorkItem(obj=> 
            {
                Res = Info.ScreenSize;
                Os = Info.Os;
                Osbit = Info.Osbit;
                OsVersion = System.Environment.OSVersion.Version.ToString();
                CPU = Info.CPU;
                RAMSiz = Info.Arm;
                Language = CultureInfo.CurrentCulture.Name;
                Timezone = Info.TimeZone;
                Graphics = Info.ScrrenType;
            });
        }
    }
}
