using System;
using System.Threading.Tasks;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Runtime.CompilerServices;

namespace Sytazo
{
    internal static class RuntimeSystemExtensions
    {
        /// <summary>
        ///     将<see cref="IAwaitable{TAwaiter,TAwaitResult}" />对象转换为 <see cref="Task" />
        /// </summary>
        /// <param name="awaitable"></param>
        /// <returns></returns>
        public static async Task AsTask([NotNull] this IAwaitable<IAwaiter> awaitable)
        {
            if (awaitable == null) throw new ArgumentNullException(nameof(awaitable));
            await awaitable;
        }

        /// <summary>
        ///     将<see cref="IAwaitable{TAwaiter,TAwaitResult}" />对象转换为 <see cref="Task" />
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="awaitable"></param>
        /// <returns></returns>
        public static async Task<T> AsTask<T>([NotNull] this IAwaitable<IAwaiter<T>, T> awaitable)
        {
            if (awaitable == null) throw new ArgumentNullException(nameof(awaitable));
            return await awaitable;
        }
    }
}
