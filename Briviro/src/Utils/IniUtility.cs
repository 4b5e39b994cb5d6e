/*
 * Reads and writes INI-style key values through the Windows profile functions in kernel32.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Briviro.Utils
{
    internal class IniUtility
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal,
            int size, string filePath);

        public static void Write(string section, string key, string value, string path)
        {
            try
            {
                if (!File.Exists(path))
                {
                    // Creating the file empty with Encoding.Unicode gives it a UTF-16 byte order
                    // mark, so the profile API keeps it in Unicode. A failure here is ignored, and
                    // the write is still attempted.
                    File.WriteAllText(path, "", Encoding.Unicode);
                }
            }
            catch (Exception)
            {
                // No handle.
            }

            WritePrivateProfileString(section, key, value, path);
        }

        public static string ReadValue(string section, string key, string path)
        {
            var retVal = new StringBuilder(2048);
            // A missing key or file yields the empty default, and values longer than the buffer
            // are cut off.
            GetPrivateProfileString(section, key, "", retVal, 2048, path);
            return retVal.ToString();
        }
    }
}
