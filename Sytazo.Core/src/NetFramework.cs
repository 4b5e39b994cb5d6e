/*
 * Exposes the running runtime's version from Environment.Version and returns NdpInfo's
 * asynchronous read of installed .NET Framework entries, as a dictionary keyed by string.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Sytazo
{
    public static class NetFramework
    {
        public static Version ClrVersion => Environment.Version;

        /// <summary>
        /// 获取当前已安装的.NET Framework信息
        /// </summary>
        /// <returns></returns>
        public static Task<Dictionary<string, NdpInfo>> GetInstalledVersionsAsync()
        {
            return NdpInfo.ReadFromRegistryAsync();
        }
    }
}
