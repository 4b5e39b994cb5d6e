/*
 * Exposes one shared InnerInterfaceCreator through static methods, so every caller sees the same
 * registrations and the same cached single instances. A host registers one factory per interface,
 * and any code can then request instances. Requesting an unregistered interface returns default,
 * and registering one twice throws InvalidOperationException.
 */
using System;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 用于初始化接口，通过接口转换，获取需要操作的对实例的引用。
    /// 如有使用需求，Host程序中需要绑定接口
    /// </summary>
    public static class InterfaceCreator
    {
        /// <summary>
        /// Created once with the type and never replaced, so unregistering is the only way to
        /// change a binding.
        /// </summary>
        private static readonly InnerInterfaceCreator _Instance = new InnerInterfaceCreator();

        /// <summary>
        /// 获取接口实例，可以传入参数
        /// </summary>
        /// <typeparam name="TInterface"></typeparam>
        /// <param name="args"></param>
        /// <returns></returns>
        public static TInterface GetInterfaceInstance<TInterface>(params object[] args)
        {
            return _Instance.GetInterfaceInstance<TInterface>(args);
        }

        /// <summary>
        /// 将实例和接口绑定
        /// </summary>
        /// <typeparam name="TInterface">接口类型</typeparam>
        /// <param name="func">为接口创建实例的方法</param>
        /// <param name="onlyInstance">实例是否采用单例模式，true代表采用这种模式，false代表采用多实例模式</param>
        public static void RegisterInterfaceInstance<TInterface>(Func<TInterface> func, bool onlyInstance = false)
        {
            _Instance.RegisterInterfaceInstance(func, onlyInstance);
        }

        public static void RegisterInterfaceInstance<TInterface>(Func<object, TInterface> func, bool onlyInstance = false)
        {
            _Instance.RegisterInterfaceInstance(func, onlyInstance);
        }

        /// <summary>
        /// 将实例与接口解绑
        /// </summary>
        /// <typeparam name="TInterface"></typeparam>
        public static void UnregisterInterfaceInstance<TInterface>()
        {
            _Instance.UnregisterInterfaceInstance<TInterface>();
        }
    }
}
