using Microsoft.VisualBasic.Devices;

namespace Sytazo.Diagnostics.SystemInfo
{
    /// <summary>
    /// OS systeminfo
    /// </summary>
    public class OSInfomation
    {
        public OSInfomation()
        {
        }

        /// <summary>
        /// 获取操作系统资源信息
        /// </summary>
        public static ComputerInfo ComputerInfo = new ComputerInfo();
        /// <summary>
        /// 获取驱动器信息
        /// </summary>
        public static Driver Driver = new Driver();
        /// <summary>
        /// 获取操作系统性能信息
        /// </summary>
        public static PerformanceInfo PerformanceInfo = new PerformanceInfo();
        /// <summary>
        /// 获取操作系统网络信息
        /// </summary>
        public static Network Network = new Network();
    }
}
