using System;

namespace Sytazo.Diagnostics
{
    /// <summary>
    /// Passing true to Obsolete makes every use of this type a compile error, so callers have to
    /// switch to the same-named type in Sytazo.Windows. The throwing bodies only run if a member
    /// is reached some other way, such as reflection.
    /// </summary>
    [Obsolete("InstanceWatcher 功能无法在跨平台的核心库实现，请使用 Sytazo.Windows 库中的同名类型替代。", true)]
    public static class InstanceWatcher
    {
        [Obsolete("InstanceWatcher 功能无法在跨平台的核心库实现，请使用 Sytazo.Windows 库中的同名类型替代。", true)]
        public static void Watch(object instance)
        {
            throw new PlatformNotSupportedException("InstanceWatcher 功能无法在跨平台的核心库实现，请使用 Sytazo.Windows 库中的同名类型替代。");
        }

        [Obsolete("InstanceWatcher 功能无法在跨平台的核心库实现，请使用 Sytazo.Windows 库中的同名类型替代。", true)]
        public static void Watch(object instance, string tag)
        {
            throw new PlatformNotSupportedException("InstanceWatcher 功能无法在跨平台的核心库实现，请使用 Sytazo.Windows 库中的同名类型替代。");
        }

        [Obsolete("InstanceWatcher 功能无法在跨平台的核心库实现，请使用 Sytazo.Windows 库中的同名类型替代。", true)]
        public static int CountSurvivedInstances()
        {
            throw new PlatformNotSupportedException("InstanceWatcher 功能无法在跨平台的核心库实现，请使用 Sytazo.Windows 库中的同名类型替代。");
        }
        
        [Obsolete("InstanceWatcher 功能无法在跨平台的核心库实现，请使用 Sytazo.Windows 库中的同名类型替代。", true)]
        public static int CountSurvivedInstances(string key)
        {
            throw new PlatformNotSupportedException("InstanceWatcher 功能无法在跨平台的核心库实现，请使用 Sytazo.Windows 库中的同名类型替代。");
        }

        /// <summary>
        /// Even the private helper carries the error-level Obsolete, so nothing inside this class
        /// can call it either.
        /// </summary>
        [Obsolete("InstanceWatcher 功能无法在跨平台的核心库实现，请使用 Sytazo.Windows 库中的同名类型替代。", true)]
        private static void WathcerInternal(string tag, object obj)
        {
            throw new PlatformNotSupportedException("InstanceWatcher 功能无法在跨平台的核心库实现，请使用 Sytazo.Windows 库中的同名类型替代。");
        }

        [Obsolete("InstanceWatcher 功能无法在跨平台的核心库实现，请使用 Sytazo.Windows 库中的同名类型替代。", true)]
        public static void Reset()
        {
            throw new PlatformNotSupportedException("InstanceWatcher 功能无法在跨平台的核心库实现，请使用 Sytazo.Windows 库中的同名类型替代。");
        }
    }
}
