/*
 * Holds the path of the helper executable that MediaUtil launches. Initialize may run once per
 * process and a second call throws, while reading MediaUtilityExeFilePath does not require
 * initialization.
 */
using System.Reflection;

namespace Sytazo.MediaUtility
{
    /// <summary>
    /// MediaUtility 的初始化程序
    /// </summary>
    /// <remarks>
    /// 在使用之前，应该先初始化，提供必要的资源，才能得到更好的性能。
    /// </remarks>
    public static
        class MediaUtilityInitializer
    {
        private static string _mediaUtilityExeFilePath;
        private static bool _isInitialized;

        /// <summary>
        /// 初始化 MediaUtility
        /// </summary>
        public static void Initialize(MediaUtilityInitializeContext context)
        {
            if (_isInitialized)
            {
                throw new System.InvalidOperationException("已初始化过 Sytazo.MediaUtility 了，不能重复初始化");
            }
            _isInitialized = true;
            // A context without a file leaves the path null, so the getter falls back to this
            // assembly's own location, which holds the Main entry point.
            _mediaUtilityExeFilePath = context.MediaUtilityExeFile?.FullName;
        }

        /// <summary>
        /// 供其它进程调用的 Sytazo.MediaUtility.exe 的文件路径
        /// </summary>
        public static string MediaUtilityExeFilePath
        {
            get
            {
                if (_mediaUtilityExeFilePath == null)
                {
                    return Assembly.GetExecutingAssembly().Location;
                }
                return _mediaUtilityExeFilePath;
            }
        }
    }
}
