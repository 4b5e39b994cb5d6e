/*
 * Decides once per process whether the program counts as being debugged, and caches the answer in
 * a static field. It checks the entry assembly first, or the calling assembly when there is no
 * entry assembly. If that assembly does not count, it checks the assembly of the outermost stack
 * frame. SetIsDebug overrides the cached value at any time.
 */
namespace Sytazo.ComponentModel
{
    using System.Diagnostics;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// 连接调试有关的属性。
    /// </summary>
    public static class DebuggingProperties
    {
        /// <summary>
        /// Null means not yet decided. It is filled by the first read of IsDebug or by SetIsDebug,
        /// and after that it is never recomputed.
        /// </summary>
        private static bool? _isDebug;

        /// <summary>
        /// 获取当前程序正在调试中。一般判断是否处于 Visual Studio 的开发环境。
        /// 注意：你的程序可能不是由于 Visual Studio 启动的，此时使用任何调试器均能正常使用此程序。
        /// 此判断是通过程序集的 <see cref="DebuggableAttribute.DebuggingModes.EnableEditAndContinue"/> 为开启状态确定的。
        /// </summary>
        public static bool IsDebug
        {
            get
            {
                if (!_isDebug.HasValue)
                {
                    var entryAssembly = Assembly.GetEntryAssembly();
                    if (entryAssembly == null)
                    {
                        // 在 Windows Store 上获取不到入口程序集（入口方法甚至不是在自己的程序集里），采用调用方的程序集。
                        entryAssembly = Assembly.GetCallingAssembly();
                    }

                    // The last frame of a fresh StackTrace is the outermost method on the current
                    // thread, so its module's assembly is the code that started this call chain.
                    _isDebug = IsAssemblyDebug(entryAssembly)
                                // 如果前面检测为否，或许问题的关键是我们让这个程序直接 Run，那么我们尝试获取堆栈顶层入口，那就是用户的代码了哟。
                                || IsAssemblyDebug(new StackTrace().GetFrames().Last().GetMethod().Module.Assembly);
                }
                return _isDebug.Value;
            }
        }

        /// <summary>
        /// 设置当前是否处于调试模式。
        /// </summary>
        public static void SetIsDebug(bool isDebug)
        {
            // If this is called before the first read of IsDebug, the reflection-based detection
            // never runs.
            _isDebug = isDebug;
        }

        internal static bool IsAssemblyDebug(Assembly assembly)
        {
            // The answer is true only when the assembly's DebuggableAttribute has the
            // EnableEditAndContinue flag set.
            return assembly.GetCustomAttribute<DebuggableAttribute>().DebuggingFlags.HasFlag(DebuggableAttribute.DebuggingModes.EnableEditAndContinue);
        }
    }
}
