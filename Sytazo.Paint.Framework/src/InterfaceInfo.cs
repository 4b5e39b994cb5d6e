/*
 * Holds one registration for InnerInterfaceCreator: whether instances are shared, the factory
 * delegate, and the shared instance once it has been created.
 */
using System;

namespace Sytazo.Paint.Framework
{
    public class InterfaceInfo
    {
        /// <summary>
        /// instance标记此接口是单例模式还是多实例模式
        /// </summary>
        public bool SingleInstance { get; set; } = false;

        /// <summary>
        /// 这里需要绑定用于创建接口的方法
        /// </summary>
        public Delegate CreateInterfaceHandler { get; set; }

        /// <summary>
        /// 当这个接口的实例已经被创建的，可以直接用，所以需要用一个对象去装实例
        /// </summary>
        public object Instance { get; set; }
    }
}
