/*
 * Reports per-adapter IPv4 byte counters. The two enumerators get the adapter array from
 * GetNetworkInterfaces and yield one cumulative count per adapter, in array order, followed by a
 * final -1. When no network is available the array is null, so the sequence holds only the -1. The
 * adapter query runs lazily, when the caller starts enumerating.
 */
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace Sytazo.Diagnostics.SystemInfo
{
    /// <summary>
    /// 网络信息类
    /// </summary>
    public class Network
    {
        /// <summary>
        /// 获取发送数据
        /// </summary>
        public IEnumerable<long> GetNetworkSentBytes()
        {
            var networkInterfaceCollection = this.GetNetworkInterfaces();
            if (networkInterfaceCollection != null)
            {
                foreach (var item in networkInterfaceCollection)
                {
                    yield return item.GetIPv4Statistics().BytesSent;
                }
            }
            // This is yielded after any adapter values as well, so N adapters give N+1 items; for
            // example, two adapters produce [a, b, -1].
            yield return -1;
        }

        /// <summary>
        /// 获取接收数据
        /// </summary>
        public IEnumerable<long> GetNetworkReceivedBytes()
        {
            var networkInterfaceCollection = this.GetNetworkInterfaces();
            if (networkInterfaceCollection != null)
            {
                foreach (var item in networkInterfaceCollection)
                {
                    yield return item.GetIPv4Statistics().BytesReceived;
                }
            }
            yield return -1;
        }

        /// <summary>
        /// 获取网络适配器信息
        /// </summary>
        public NetworkInterface[] GetNetworkInterfaces()
        {
            // Returning null here is what makes both callers skip straight to their trailing -1
            // item.
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                return null;
            }
            return NetworkInterface.GetAllNetworkInterfaces();
        }

    }
}
