/*
 * Maps each interface type to a registered factory delegate and hands out instances from it: a new
 * one per request, or one cached instance when registered as single-instance. Registration stores
 * an InterfaceInfo per type, and lookup reads it and calls the factory with the request's
 * arguments. Unregistering removes the entry together with any cached instance. A type can be
 * registered only once until it is unregistered.
 */
using System;
using System.Collections.Generic;

namespace Sytazo.Paint.Framework
{
    internal class InnerInterfaceCreator : IInterfaceCreator
    {
        // 存放接口类型
        private readonly Dictionary<Type, InterfaceInfo> _InterfaceType2Instances = new Dictionary<Type, InterfaceInfo>();

        /// <summary>
        /// 根据接口的类型获取与这个接口绑定的实例
        /// </summary>
        /// <typeparam name="TInterface"></typeparam>
        /// <param name="args"></param>
        /// <returns></returns>
        public TInterface GetInterfaceInstance<TInterface>(params object[] args)
        {
            // Arguments are reduced to one object. No arguments or a null array give null, one
            // argument is passed as itself, and two or more are passed as the whole array.
            // Example: (5) gives 5, while (5, "a") gives the object[] { 5, "a" }.
            object resultArgs = null;
            object arg = null;
            var isOneArgs = false;

            if (args != null)
            {
                if (args.Length > 1)
                {
                    resultArgs = args;
                    isOneArgs = true;
                }
                else if (args.Length == 1)
                {
                    arg = args[0];
                }
            }

            Type interfaceType = typeof(TInterface);
            // An unregistered interface yields default, which is null for reference types, instead
            // of throwing.
            if (!_InterfaceType2Instances.ContainsKey(interfaceType))
            {
                return default(TInterface);
            }

            var theInterface = _InterfaceType2Instances[interfaceType];

            // 这个实例没被绑定，直接创建实例
            if (!theInterface.SingleInstance)
            {
                return CreateInterfaceInstance<TInterface>(theInterface.CreateInterfaceHandler, isOneArgs ? resultArgs : arg);
            }
            // 如果实例已被绑定，直接返回实例
            else if (theInterface.Instance != null)
            {
                return (TInterface)theInterface.Instance;
            }
            // 如果实例没被绑定，进行绑定，并返回实例
            else
            {
                // If a single-instance factory returns null, Instance stays null and the next
                // request calls the factory again.
                theInterface.Instance = CreateInterfaceInstance<TInterface>(theInterface.CreateInterfaceHandler, isOneArgs ? resultArgs : arg);
                return (TInterface)theInterface.Instance;
            }
        }

        /// <summary>
        /// A factory with no parameter ignores the arguments, and a Func&lt;object, TInterface&gt;
        /// receives them. A handler of any other delegate type yields default, and a null handler
        /// throws NotSupportedException.
        /// </summary>
        private TInterface CreateInterfaceInstance<TInterface>(Delegate handler, object args)
        {
            bool isNotSupported = handler == null;
            if (isNotSupported)
            {
                throw new NotSupportedException($"未将实例绑定到指定接口，请调用{nameof(RegisterInterfaceInstance)}方法，以绑定接口实例");
            }

            if (handler is Func<TInterface> interfaceHandler)
            {
                return interfaceHandler();
            }

            if (handler is Func<object, TInterface> interfaceHandler1)
            {
                return interfaceHandler1(args);
            }

            return default(TInterface);
        }

        /// <inheritdoc />
        /// <summary>
        /// 将实例和接口绑定
        /// </summary>
        /// <typeparam name="TInterface">接口类型</typeparam>
        /// <param name="func">为接口创建实例的方法</param>
        /// <param name="onlyInstance">实例是否采用单例模式，true代表采用这种模式，false代表采用多实例模式</param>
        public void RegisterInterfaceInstance<TInterface>(Func<TInterface> func, bool onlyInstance = false)
        {
            RegisterInterfaceInstanceFromDelegate<TInterface>(func, onlyInstance);
        }

        public void RegisterInterfaceInstance<TInterface>(Func<object, TInterface> func, bool onlyInstance = false)
        {
            RegisterInterfaceInstanceFromDelegate<TInterface>(func, onlyInstance);
        }

        private void RegisterInterfaceInstanceFromDelegate<TInterface>(Delegate func, bool onlyInstance = false)
        {
            Type tInterface = typeof(TInterface);

            if (!_InterfaceType2Instances.ContainsKey(tInterface))
            {
                // Registering the same interface again throws until UnregisterInterfaceInstance
                // removes it, so the flag and factory stay fixed while registered.
                _InterfaceType2Instances.Add(tInterface, new InterfaceInfo() { SingleInstance = onlyInstance, CreateInterfaceHandler = func });
            }
            else
            {
                throw new InvalidOperationException($"该接口已被绑定，请先解除绑定后重试，参见：{nameof(UnregisterInterfaceInstance)}方法");
            }
        }

        /// <summary>
        /// 将实例与接口解绑
        /// </summary>
        /// <typeparam name="TInterface"></typeparam>
        public void UnregisterInterfaceInstance<TInterface>()
        {
            Type tInterface = typeof(TInterface);

            // Removing an unregistered type does nothing. A later registration starts with no
            // cached instance.
            _InterfaceType2Instances.Remove(tInterface);
        }
    }
}
