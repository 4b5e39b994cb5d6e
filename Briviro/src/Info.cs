/*
 * Static probes of the local machine used to fill Header: MAC address, CPU, memory, OS name and
 * bitness, screen size, video card and time zone, plus MD5 hashing and random session ids. The
 * static constructor checks once whether the Winmgmt service is running. Each WMI-based property
 * returns null without querying when the service was not running. The hardware probes other than
 * ScreenSize catch all exceptions and return null, so callers get null rather than an error when
 * data is missing.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using System.Management;
using System.ServiceProcess;
using System.Security.Cryptography;
using System.Text;
using System.Windows;

namespace Briviro
{
    internal static class Info
    {
        /// <summary>
        /// Gives a fresh value on each read: the MD5 of a new GUID as 32 lowercase hex characters,
        /// or a second GUID's 32-digit form if hashing fails.
        /// </summary>
        public static string SessionId => Md5Str(Guid.NewGuid().ToString())??Guid.NewGuid().ToString("N");

        public static string Mac
        {
            get
            {
                try
                {
                    if (!IsWindowsManagementInstrumentationRunning) return null;
                    ManagementClass query = new ManagementClass("Win32_NetworkAdapterConfiguration");
                    foreach (ManagementObject item in query.GetInstances())
                    {
                        // Returns the MAC of the first adapter with IP enabled, upper-cased; null
                        // if no adapter qualifies.
                        if ((bool) item["IPEnabled"])
                        {
                            return item["MacAddress"].ToString().ToUpper();
                        }
                        item.Dispose();
                    }
                    return null;
                }

                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Hashes the ASCII bytes of str, so characters outside ASCII become '?' and distinct
        /// non-ASCII inputs can share a hash. The 16 hash bytes become 32 lowercase hex characters,
        /// and a null input throws inside and yields null.
        /// </summary>
        public static string Md5Str(string str)
        {
            try
            {
                Byte[] byteArray;   //创建变量
                byteArray = new ASCIIEncoding().GetBytes(str);    //转换字符串类编码方式,得到该字符串对应ASCII码值   
                MD5CryptoServiceProvider md5Obj = new MD5CryptoServiceProvider();
                Byte[] md5Byte;
                md5Byte = md5Obj.ComputeHash(byteArray);
                StringBuilder strBuilder = new StringBuilder();
                for (int i = 0; i < md5Byte.Length; i++)
                {
                    strBuilder.AppendFormat("{0:x2}", md5Byte[i]);
                }
                return strBuilder.ToString();
            }
            catch (Exception)
            {
                return null;
            }
        }
        public static string CPU
        {
            get
            {
                try
                {
                    if (!IsWindowsManagementInstrumentationRunning) return null;
                    string strCPU = null;
                    ManagementObjectSearcher myCpu = new ManagementObjectSearcher("SELECT * FROM Win32_Processor");
                    // Each row overwrites the last, so with several processors the name of the one
                    // listed last is returned.
                    foreach (ManagementObject mo in myCpu.Get().Cast<ManagementObject>())
                    {
                        strCPU = Convert.ToString(mo["Name"]);
                    }
                    return strCPU;
                }
                catch(Exception)
                {
                    return null;
                }
            }
        }

        public static string Arm
        {
            get
            {
                try
                {
                    if (!IsWindowsManagementInstrumentationRunning) return null;
                    ManagementObjectSearcher mySearch = new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMemory");
                    // Sums Capacity in bytes over all modules as decimal gigabytes: two
                    // 8589934592-byte modules give 17.179869184, printed as "17.2G", with the
                    // decimal mark following the current culture.
                    double capacityGigabytes = mySearch.Get().Cast<ManagementObject>().Sum(wmi => Convert.ToDouble(wmi.GetPropertyValue("Capacity").ToString()) / Math.Pow(10, 9));
                    return capacityGigabytes.ToString("F1") + "G";
                }
                catch (Exception)
                {
                    return null;
                }
            }

        }

        public static string Os
        {
            get
            {
                try
                {
                    RegistryKey rsg = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows NT\CurrentVersion");
                    if (rsg == null) return null;
                    // A missing ProductName value throws on ToString and lands in the catch,
                    // giving null.
                    string osName = rsg.GetValue("ProductName").ToString();
                    rsg.Close();
                    return osName;
                }
                catch (Exception)
                {
                    return null;
                }

            }
        }

        public static string ScreenSize
        {
            // Uses WPF device-independent units of the primary screen, e.g. "1920*1080"; unlike
            // the other probes, there is no catch here.
            get { return SystemParameters.PrimaryScreenWidth + "*" + SystemParameters.PrimaryScreenHeight; }
        }

        public static string ScrrenType
        {
            get
            {
                try
                {
                    if (!IsWindowsManagementInstrumentationRunning) return null;
                    string videocardName = null;
                    ManagementObjectSearcher mySearch = new ManagementObjectSearcher(@"SELECT * FROM Win32_VideoController");
                    foreach (ManagementObject mo in mySearch.Get().Cast<ManagementObject>())
                    {
                        // As with CPU, the last controller listed wins.
                        videocardName = Convert.ToString(mo["Description"]);
                    }
                    return videocardName;
                }
                catch (Exception)
                {
                    return null;
                }
            }


        }

        public static string Osbit
        {
            get
            {
                try
                {
                    if (!IsWindowsManagementInstrumentationRunning) return null;
                    string osArchitecture = string.Empty;
                    ConnectionOptions conn = new ConnectionOptions();
                    ManagementScope scope = new ManagementScope("//localhost", conn);
                    ObjectQuery query = new ObjectQuery("select AddressWidth from Win32_Processor");
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query);
                    foreach (ManagementObject wmi in searcher.Get())
                    {
                        // An AddressWidth of 64 gives "x64"; with no rows the result is an empty
                        // string rather than null.
                        osArchitecture = "x" + wmi["AddressWidth"];
                    }
                    return osArchitecture;
                }
                catch (Exception)
                {
                    return null;
                }

            }
        }

        private static readonly string ServiceName;
        /// <summary>
        /// Computed once in the static constructor and fixed for the process; if the service starts
        /// later, the WMI probes still return null.
        /// </summary>
        private static readonly bool IsWindowsManagementInstrumentationRunning ;

        static Info()
        {
            ServiceName = "Winmgmt";
            try
            {
                ServiceController service = new ServiceController(ServiceName);
                // Any failure to query the service, such as the service not existing, counts as
                // not running.
                IsWindowsManagementInstrumentationRunning = service.Status == ServiceControllerStatus.Running;
            }
            catch (Exception)
            {
                IsWindowsManagementInstrumentationRunning = false;
            }
        }

        public static string TimeZone
        {
            get
            {
                try
                {
                    // BaseUtcOffset ignores daylight saving, and Convert.ToInt16 rounds half to
                    // even. So +5.5 h gives 6 and the result "+6", while -5 h gives "-5" and 0
                    // gives "0" with no sign.
                    short tZones = Convert.ToInt16(TimeZoneInfo.Local.BaseUtcOffset.TotalHours);
                    if (tZones > 0)
                    {
                        return "+" + tZones;
                    }
                    return tZones.ToString();
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }
    }
}
