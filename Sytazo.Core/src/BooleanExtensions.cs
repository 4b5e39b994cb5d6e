using System;

namespace Sytazo
{
    public static class BooleanExtensions
    {
        /// <summary>
        /// 值为 true 时执行 <paramref name="action"/>。
        /// </summary>
        public static void Then(this bool value, Action action)
        {
            if (value)
            {
                action();
            }
        }
    }
}
