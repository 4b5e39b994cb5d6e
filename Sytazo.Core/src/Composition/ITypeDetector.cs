using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;

namespace Sytazo.Composition
{
    /// <summary>
    /// 检视器，检视程序集中的类型并创建其实例。
    /// </summary>
    public interface ITypeDetector
    {
        /// <summary>
        /// 检视到新的类型时触发。
        /// </summary>
        event EventHandler<NewTypesDetectedEventArgs> NewTypesDetected;

        /// <summary>
        /// 检视程序集。
        /// </summary>
        void Detect(Assembly assembly);

        /// <summary>
        /// 获取已检视到的 <typeparamref name="T"/> 或其派生类型的实例。
        /// </summary>
        ReadOnlyCollection<T> GetDetectedObjects<T>();
    }

    /// <summary>
    /// 检视到的类型集合。
    /// </summary>
    public interface ITypeCollection
    {
        /// <summary>
        /// 获取通过 <paramref name="typeFilter"/> 的 <typeparamref name="T"/> 或其派生类型的实例。
        /// </summary>
        IEnumerable<T> OfType<T>(Predicate<Type> typeFilter);
    }

    /// <summary>
    /// 模块：被检视到后按依赖顺序初始化，见 <see cref="TypeDetectorModuleExtensions"/>。
    /// </summary>
    public interface IModule
    {
        void Initialize();
    }
}
