using Microsoft.Win32;

namespace Sytazo.Office.Util
{
    /// <summary>
    /// Registry helpers.
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// Reads a value from the 64-bit view of the registry, which a 32-bit process does not see through
        /// Registry.LocalMachine. hive is "HKEY_LOCAL_MACHINE" or "HKEY_CURRENT_USER". Returns null when the
        /// key or the value is missing.
        /// </summary>
        public static string Get64BitRegistryKey(string hive, string subKey, string valueName)
        {
            RegistryHive registryHive = hive == "HKEY_CURRENT_USER" ? RegistryHive.CurrentUser : RegistryHive.LocalMachine;
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(registryHive, RegistryView.Registry64))
            using (RegistryKey key = baseKey.OpenSubKey(subKey, false))
            {
                object value = key == null ? null : key.GetValue(valueName);
                return value == null ? null : value.ToString();
            }
        }
    }
}
