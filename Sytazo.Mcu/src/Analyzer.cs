/*
 * Checks a byte buffer for a two-byte marker at offsets 6 and 7, and reads the first run of ASCII
 * digits from offset 16 on as a decimal size.
 */
using System.Text;

namespace Sytazo.Mcu
{
    internal static class Analyzer
    {
        public static bool IsMatchMelnoZaVersion(byte[] data)
        {
            return data[6] == 0xC6 && data[7] == 0x02;
        }

        public static int GetMelnoZaSize(byte[] data)
        {
            bool isValid = false;
            StringBuilder stringBuilder = new StringBuilder();
            // Digits are gathered until the first non-digit after one, so bytes "x12;" give 12.
            for (int i = 16; i < data.Length; i++)
            {
                if (IsNumber(data[i]))
                {
                    stringBuilder.Append((data[i] - 48).ToString());
                    isValid = true;
                }

                if (!IsNumber(data[i]) && isValid)
                {
                    return int.Parse(stringBuilder.ToString());
                }
            }

            // Returned when no digit is found, or when the digits run to the buffer's end.
            return -1;
        }

        private static bool IsNumber(byte data)
        {
            return data >= 48 && data <= 57;
        }
    }
}
