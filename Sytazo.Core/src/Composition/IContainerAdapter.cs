/*
 * Declares a contract for registering and resolving instances by type, directly or through tasks,
 * and the exception raised when a requested type has no export.
 */
using System;
using System.Threading.Tasks;

namespace Sytazo.Composition
{
    /// <summary>
    /// Container 适配器：按类型登记和获取实例。
    /// </summary>
    public interface IContainerAdapter
    {
        object Get(Type type);

        TService Get<TService>();

        Task<TService> GetAsync<TService>();

        void Set<T>(Func<T> creator);

        Task Set<T>(Func<Task<T>> asyncCreator);

        void LazySet<T>() where T : new();
    }

    /// <summary>
    /// Container 中找不到所需类型的导出时抛出的异常。
    /// </summary>
    public class ExportNotFoundException : Exception
    {
        /// <summary>
        /// The message uses type?.FullName, so a null type still builds a message, with the name
        /// left empty.
        /// </summary>
        public ExportNotFoundException(Type type)
            : base($"Container 中找不到类型 {type?.FullName} 的导出。")
        {
            Type = type;
        }

        /// <summary>
        /// 找不到导出的类型。
        /// </summary>
        public Type Type { get; }
    }
}
