/*
 * Declares a static type whose five memory-reporting members exist only as signatures. One returns
 * a text description and four return sizes as double. The type and each member carry an
 * error-level Obsolete attribute, so any reference fails to compile with the same redirect
 * message. No member keeps state or calls another, and every body throws
 * PlatformNotSupportedException.
 */
using System;

namespace Sytazo.Diagnostics
{
    /// <summary>
    /// Obsolete with true turns any reference into a compile error, pointing callers to the
    /// same-named type in Sytazo.Windows. Each body throws PlatformNotSupportedException in case
    /// it is reached anyway.
    /// </summary>
    [Obsolete("MemoryState 功能无法在跨平台的核心库实现，请使用 Sytazo.Windows 库中的同名类型替代。", true)]
    public static class MemoryState
    {
        /// <summary>
        /// The optional processName defaults to null here and on the four members below; since
        /// every body throws before reading it, its value changes nothing in this library.
        /// </summary>
        [Obsolete("MemoryState 功能无法在跨平台的核心库实现，请使用 Sytazo.Windows 库中的同名类型替代。", true)]
        public static string GetMemoryStateDescription(string processName = null)
        {
            throw new PlatformNotSupportedException("MemoryState 功能无法在跨平台的核心库实现，请使用 Sytazo.Windows 库中的同名类型替代。");
        }

        /// <summary>
        /// The remaining members differ only in name and return double; each throws
        /// unconditionally, so no size is ever computed or converted here.
        /// </summary>
        [Obsolete("MemoryState 功能无法在跨平台的核心库实现，请使用 Sytazo.Windows 库中的同名类型替代。", true)]
        public static double GetWorkingSetInMb(string processName = null)
        {
            throw new PlatformNotSupportedException("MemoryState 功能无法在跨平台的核心库实现，请使用 Sytazo.Windows 库中的同名类型替代。");
        }

        [Obsolete("MemoryState 功能无法在跨平台的核心库实现，请使用 Sytazo.Windows 库中的同名类型替代。", true)]
        public static double GetPrivateBytesInMb(string processName = null)
        {
            throw new PlatformNotSupportedException("MemoryState 功能无法在跨平台的核心库实现，请使用 Sytazo.Windows 库中的同名类型替代。");
        }

        [Obsolete("MemoryState 功能无法在跨平台的核心库实现，请使用 Sytazo.Windows 库中的同名类型替代。", true)]
        public static double GetVirtualBytesInMb(string processName = null)
        {
            throw new PlatformNotSupportedException("MemoryState 功能无法在跨平台的核心库实现，请使用 Sytazo.Windows 库中的同名类型替代。");
        }

        [Obsolete("MemoryState 功能无法在跨平台的核心库实现，请使用 Sytazo.Windows 库中的同名类型替代。", true)]
        public static double GetManagedHeapSizeInMb(string processName = null)
        {
            throw new PlatformNotSupportedException("MemoryState 功能无法在跨平台的核心库实现，请使用 Sytazo.Windows 库中的同名类型替代。");
        }
    }
}
