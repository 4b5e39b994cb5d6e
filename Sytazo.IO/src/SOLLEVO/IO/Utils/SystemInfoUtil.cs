/*
 * Returns the machine's MAC address as a string, cached after the first successful lookup; the
 * lookup prefers a network interface whose description contains "PCI", else uses the first
 * interface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;


namespace SOLLEVO.IO.Utils
{
    public class SystemInfoUtil
    {
        public static string GetMac()
        {
            // A null or empty result isn't treated as cached, so a failed lookup is retried on the
            // next call.
            if (!string.IsNullOrWhiteSpace(_macAddress))
            {
                return _macAddress;
            }

            _macAddress = GetMacFromSystem();

            return _macAddress;
        }

        private static string GetMacFromSystem()
        {
            try
            {
                List<NetworkInterface> nicArr = new List<NetworkInterface>(NetworkInterface.GetAllNetworkInterfaces());
                // The description is uppercased first, so "pci" also matches.
                NetworkInterface n = nicArr.Find(delegate (NetworkInterface p)
                {
                    return p.Description.ToUpper().Contains("PCI");
                });

                if (n == null)
                {
                    // An empty interface list throws here, and the catch then returns null.
                    return nicArr[0].GetPhysicalAddress().ToString();
                }

                return n.GetPhysicalAddress().ToString();
            }
            catch(Exception ex)
            {
                return null;
            }
        }

        private static string _macAddress = string.Empty;

        public SystemInfoUtil() { }
    }
}
