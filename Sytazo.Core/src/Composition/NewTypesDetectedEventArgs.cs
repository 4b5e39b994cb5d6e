namespace Sytazo.Composition
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;

    /// <summary>
    /// 类型检视的事件参数。
    /// </summary>
    public class NewTypesDetectedEventArgs : EventArgs
    {
        private readonly ITypeCollection _collection;

        /// <summary>
        /// 检视程序集。
        /// </summary>
        public Assembly TargetAssembly { get; private set; }

        /// <summary>
        /// The collection holds only the types found in this one assembly, not everything detected
        /// so far.
        /// </summary>
        internal NewTypesDetectedEventArgs(ITypeCollection typeCollection, Assembly targetAssembly)
        {
            _collection = typeCollection;
            TargetAssembly = targetAssembly;
        }

        /// <summary>
        /// 获取 <typeparamref name="T" /> 或其派生类型的实例，如果创建失败则不会出现在返回值中。
        /// </summary>
        /// <typeparam name="T">获取实例的基类或接口。</typeparam>
        /// <returns>检视到的 <typeparamref name="T" /> 或其派生类型的实例。</returns>
        public IEnumerable<T> GetTypeOf<T>()
        {
            // Instances are created lazily on first request and shared with GetDetectedObjects, so
            // both return the same objects.
            return _collection.OfType<T>(t => true);
        }

        /// <summary>
        /// 获取 <typeparamref name="T" /> 或其派生类型的实例，如果创建失败则不会出现在返回值中。
        /// </summary>
        /// <typeparam name="T">获取实例的基类或接口。</typeparam>
        /// <param name="typeFilter">类型过滤器。如果需要检视的类型的基类是 <typeparamref name="T" />， 将要被检视。 返回的类型是此集合的类型。</param>
        /// <returns>检视到的 <typeparamref name="T" /> 或其派生类型的实例。</returns>
        public IEnumerable<T> GetTypeOf<T>(Predicate<Type> typeFilter)
        {
            return _collection.OfType<T>(typeFilter);
        }
    }
}
