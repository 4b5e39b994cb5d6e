/*
 * Lists installed .NET Framework versions by walking the NDP registry key on a background thread.
 * ReadFromRegistryAsync opens that key in the 32-bit registry view. The local Read function then
 * visits each subkey depth first and records every key that has a string Version value, keyed by
 * its path below NDP. The returned dictionary is empty when the NDP key cannot be opened.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace Sytazo
{
    /// <summary>
    /// 一个已安装的 .NET Framework（NDP）版本，读自注册表 HKLM\SOFTWARE\Microsoft\NET Framework Setup\NDP。
    /// </summary>
    public class NdpInfo
    {
        private const string NdpKeyPath = @"SOFTWARE\Microsoft\NET Framework Setup\NDP";

        public NdpInfo(string name, string version, int? servicePack, int? release)
        {
            Name = name;
            Version = version;
            ServicePack = servicePack;
            Release = release;
        }

        /// <summary>
        /// 注册表子项的路径，如 "v4\Full"。
        /// </summary>
        public string Name { get; }

        public string Version { get; }

        public int? ServicePack { get; }

        /// <summary>
        /// 4.5 及以后版本的发布号。
        /// </summary>
        public int? Release { get; }

        /// <summary>
        /// 读取注册表中每个带有 Version 值的 NDP 子项，以子项路径为键。
        /// </summary>
        public static Task<Dictionary<string, NdpInfo>> ReadFromRegistryAsync()
        {
            return Task.Run(() =>
            {
                var result = new Dictionary<string, NdpInfo>();
                using (var ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(NdpKeyPath))
                {
                    if (ndpKey != null)
                    {
                        Read(ndpKey, null, result);
                    }
                }

                return result;
            });

            static void Read(RegistryKey key, string name, Dictionary<string, NdpInfo> result)
            {
                // The NDP key itself, reached with a null name, is never recorded; only its
                // subkeys can be.
                if (name != null && key.GetValue("Version") is string version)
                {
                    // SP and Release become null unless they are stored as DWORDs, since as int?
                    // only unboxes an int.
                    result[name] = new NdpInfo(name, version, key.GetValue("SP") as int?, key.GetValue("Release") as int?);
                }

                foreach (var subKeyName in key.GetSubKeyNames())
                {
                    using (var subKey = key.OpenSubKey(subKeyName))
                    {
                        if (subKey != null)
                        {
                            // The path grows with each level, so NDP\v4\Full is stored under
                            // "v4\Full".
                            Read(subKey, name == null ? subKeyName : name + "\\" + subKeyName, result);
                        }
                    }
                }
            }
        }
    }
}
