/*
 * Splits a 32-bit value packed in an IntPtr into 16-bit words. For example, 0x00780050 gives low
 * word 0x50 and high word 0x78.
 */
using System;

namespace Sytazo.Windows.Win32
{
    internal static class NativeExtensions
    {
        internal static UInt16 ToLoWord(this IntPtr dword)
        {
            return (UInt16)((Int32)dword & 0xffff);
        }

        internal static UInt16 ToHiWord(this IntPtr dword)
        {
            return (UInt16)((Int32)dword >> 16);
        }
    }
}
