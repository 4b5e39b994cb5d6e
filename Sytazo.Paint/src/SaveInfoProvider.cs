/*
 * Static entry point for saving and restoring objects, where every method forwards to one
 * ISaveInfoProvider resolved on first use. The provider comes from InterfaceCreator if one is
 * registered there. Otherwise a SaveInfoProviderInner is registered and used. Because the result
 * is cached in a field, a replacement implementation only takes effect if it is registered with
 * InterfaceCreator before the first call here.
 */
using System;
using System.Reflection;

using Sytazo.Paint.Framework;
using Sytazo.Storage;

namespace Sytazo.Paint

{
    /// <summary>
    ///     SaveInfo 提供程序
    /// </summary>
    public class SaveInfoProvider
    {
        /// <summary>
        ///     加载程序集类型
        /// </summary>
        public static void Load(Assembly assembly)
        {
            Provider.Load(assembly);
        }

        public static void RegisterCreateRule<TSaveInfo>(Func<TSaveInfo, object> createFunc) where TSaveInfo : SaveInfo
        {
            Provider.RegisterCreateRule(createFunc);
        }

        public static void RegisterCreateRule<TSaveInfo>(Predicate<TSaveInfo> predicate, Func<TSaveInfo, object> createFunc) where TSaveInfo : SaveInfo
        {
            Provider.RegisterCreateRule(predicate, createFunc);
        }

        public static void SetExtensions<T>(SaveInfo saveInfo, ExtensionCollection<T> extensions) where T : IExtensible<T>
        {
            Provider.SetExtensions(saveInfo, extensions);
        }

        public static void CreateExtensions<T>(SaveInfo saveInfo, ExtensionCollection<T> extensions) where T : IExtensible<T>
        {
            // A provider that also implements ICreateExtensionsSaveInfoProvider gets the call that
            // creates extensions, fills them with SaveInfo and adds them to the collection. Any
            // other provider gets its plain CreateExtensions.
            if(Provider is ICreateExtensionsSaveInfoProvider createProvider)
            {
                createProvider.CreateExtensionsAndSetSaveInfoAndAddToExtensionCollection(saveInfo, extensions);
            }
            else
            {
                Provider.CreateExtensions(saveInfo, extensions);

            }

        }

        public static bool TryGetSaveInfo<TTarget, TSaveInfo>(TTarget value, out TSaveInfo saveInfo) where TTarget : new() where TSaveInfo : SaveInfo
        {
            // The provider's out parameter is nullable, and the null-forgiving operator only
            // silences the warning. With the inner provider, saveInfo is null whenever false is
            // returned.
            return Provider.TryGetSaveInfo(value, out saveInfo!);
        }

        public static bool TryCreate<TTarget, TSaveInfo>(TSaveInfo saveInfo, out TTarget value) where TTarget : class, new() where TSaveInfo : SaveInfo
        {
            // As with TryGetSaveInfo, value may be null despite its non-nullable type when false
            // is returned.
            return Provider.TryCreate(saveInfo, out value!);
        }

        public static void SetSaveInfo<TSaveInfo>(object value, TSaveInfo saveInfo) where TSaveInfo : SaveInfo
        {
            Provider.SetSaveInfo(value, saveInfo);
        }

        private static ISaveInfoProvider? provider;
        private static readonly object SyncRoot = new object();

        /// <summary>
        ///     需要注意， 不能改成自动属性， 不然会引发循环依赖和导致在 Framework工程的static构造中获取不到 Provider。 
        /// </summary>
        private static ISaveInfoProvider Provider
        {
            get
            {
                // The first check, outside the lock, lets later reads skip locking. The second,
                // inside it, means two threads racing on first use resolve the provider only once.
                if(provider is null)
                {
                    lock (SyncRoot)
                    {
                        if(provider is null)
                        {
                            provider = InterfaceCreator.GetInterfaceInstance<ISaveInfoProvider>() as ISaveInfoProvider;

                            if (provider is null)
                            {
                                // No provider is registered yet, so the default inner provider is
                                // registered and its instance is then read back through
                                // InterfaceCreator.
                                InterfaceCreator.RegisterInterfaceInstance<ISaveInfoProvider>(() => new SaveInfoProviderInner(), true);
                                provider = (ISaveInfoProvider) InterfaceCreator.GetInterfaceInstance<ISaveInfoProvider>();

                            }
                        }
                    }
                }


                return provider;
            }
        }
    }
}
