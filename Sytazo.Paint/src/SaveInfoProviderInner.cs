/*
 * Default ISaveInfoProvider. Load scans an assembly once and builds three lookups: savable types
 * keyed by their SaveInfo type, extension types grouped by the type they extend, and animation
 * types registered into the AnimationFactory shared with AnimationSaveInfoExtension. TryCreate
 * rebuilds an object from a SaveInfo, first through registered create rules and then through the
 * type index. The extension methods build every indexed extension for a type. TryGetSaveInfo and
 * SetSaveInfo move state in and out of objects by calling their GetSaveInfo and SetSaveInfo
 * methods through reflection. An assembly must be loaded before its types can be restored through
 * the index.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

using Sytazo.Cache;
using Sytazo.ComponentModel;
using Sytazo.IO;
using Sytazo.Paint.Animation.Effects.Animations;
using Sytazo.Paint.Features.Storage.Extensions;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;
using Sytazo.Storage;

namespace Sytazo.Paint
{
    /// <summary>
    ///     用于获取 SaveInfo 的内部提供类
    /// </summary>
    internal class SaveInfoProviderInner : ISaveInfoProvider, ICreateExtensionsSaveInfoProvider
    {
        /// <summary>
        /// TryCreate checks these in registration order before the type index, so a rule can take
        /// over construction for its SaveInfo type.
        /// </summary>
        private readonly IList<ICreateRule> createRules = new List<ICreateRule>();
        /// <summary>
        /// Maps a SaveInfo type to the savable type built from it. TryAdd keeps the first mapping
        /// when two types share a SaveInfo type.
        /// </summary>
        private readonly ConcurrentDictionary<Type, Type> saveInfoTypeIndex = new ConcurrentDictionary<Type, Type>();
        /// <summary>
        /// Maps an extensible type to the extension types declared for it, in the order Load found
        /// them. The lists are changed only under syncExtension.
        /// </summary>
        private readonly ConcurrentDictionary<Type, IList<Type>> extensionTypeIndex = new ConcurrentDictionary<Type, IList<Type>>();
        /// <summary>
        /// Compiles a delegate for "new T()" once per type, so later creations skip reflection. A
        /// type without a parameterless constructor fails when its delegate is first built.
        /// </summary>
        private readonly CachePool<Type, Func<object>> createInstancePool =
            new CachePool<Type, Func<object>>(type => Expression.Lambda<Func<object>>(Expression.New(type)).Compile(), true);
        /// <summary>
        /// Full names of assemblies already scanned, so repeat Load calls for them do nothing.
        /// </summary>
        private readonly List<string> loadedAssemblies = new List<string>();
        /// <summary>
        /// syncLoad guards loadedAssemblies, syncAnimation guards registration into the factory,
        /// and syncExtension guards the extension lists.
        /// </summary>
        private readonly object syncLoad = new object();
        private readonly object syncAnimation = new object();
        private readonly object syncExtension = new object();

        public void Load(Assembly assembly)
        {
            // Only the check-and-record step is locked, and the scan runs outside it. A repeat
            // call for the same assembly therefore returns at once, even while the first call is
            // still scanning.
            lock (this.syncLoad)
            {
                if(this.loadedAssemblies.Contains(assembly.FullName))
                {
                    return;
                }
                else
                {
                    this.loadedAssemblies.Add(assembly.FullName);
                }
            }

            foreach(Type type in assembly.GetTypes())
            {
                // Animation registration is checked on its own, so a type can be both an animation
                // and a savable or extension type.
                if(this.AnimationFactory.IsAppropriateAnimation(type))
                {
                    lock (this.syncAnimation)
                    {
                        AnimationFactory.RegisterAnimation(type);
                    }
                }

                // A type that yields a SaveInfo type for ISavable<> is indexed as savable only.
                // The else branch means it is never also indexed as an extension.
                if (type.TryGetSaveInfoType(typeof(ISavable<>), out var saveInfoType))
                {
                    this.saveInfoTypeIndex.TryAdd(saveInfoType, type);
                }
                else if (typeof(IExtension).IsAssignableFrom(type) &&
                         type.TryGetInterfaceGenericType(typeof(IExtension<>), out Type? extensibleType) &&
                         type.TryGetSaveInfoType(typeof(IExtensionSavable<>), out Type? extensionSaveInfoType))
                {
                    // Reached only for types that implement IExtension and IExtension<X> and yield
                    // a SaveInfo type for IExtensionSavable<>, with X used as the key. The lock
                    // makes the look-up-then-append step atomic across concurrent loads.
                    lock(this.syncExtension)
                    {
                        if (this.extensionTypeIndex.TryGetValue(extensibleType, out var groupType))
                        {
                            if(!groupType.Contains(type))
                            {
                                groupType.Add(type);
                            }
                            else
                            {
                                // A type already in its group causes a throw only in a debug build
                                // with a debugger attached. Otherwise the duplicate is ignored.
                                if (DebuggingProperties.IsDebug && Debugger.IsAttached)
                                {
                                    throw new ArgumentException("存在扩展类型重复，仅调试下抛出，请找张三");
                                }
                            }
                        }
                        else
                        {
                            this.extensionTypeIndex.TryAdd(extensibleType, new List<Type> { type });
                        }
                    }

                }

            }

        }

        public void RegisterCreateRule<TSaveInfo>(Func<TSaveInfo, object> createFunc) where TSaveInfo : SaveInfo
        {
            // The default predicate only needs to reject null, since CreateRule.Match already
            // rejects SaveInfo objects of other types.
            this.createRules.Add(new CreateRule<TSaveInfo>(saveInfo => saveInfo != null, createFunc));
        }

        public void RegisterCreateRule<TSaveInfo>(Predicate<TSaveInfo> predicate, Func<TSaveInfo, object> createFunc) where TSaveInfo : SaveInfo
        {
            this.createRules.Add(new CreateRule<TSaveInfo>(predicate, createFunc));
        }

        public void SetExtensions<T>(SaveInfo saveInfo, ExtensionCollection<T> extensions)
            where T : IExtensible<T>
        {
            // Pushes the same SaveInfo into every extension. Extensions that are not ISavable are
            // skipped inside SetSaveInfo.
            foreach(IExtension<T> extension in extensions)
            {
                this.SetSaveInfo(extension, saveInfo);
            }
        }

        public void CreateExtensions<T>(SaveInfo saveInfo, ExtensionCollection<T> extensions) where T : IExtensible<T>
        {
            // Same behaviour as the longer method, so callers through either interface get
            // extensions created, filled with SaveInfo and added.
            this.CreateExtensionsAndSetSaveInfoAndAddToExtensionCollection(saveInfo, extensions);
        }

        public void CreateExtensionsAndSetSaveInfoAndAddToExtensionCollection<T>(SaveInfo saveInfo, ExtensionCollection<T> extensions) where T : IExtensible<T>
        {
            var typeExtensible = typeof(T);

            // The lookup uses typeof(T) exactly, so extensions indexed under a base type of T are
            // not found. When nothing is indexed for T, the collection is left as it is; otherwise
            // it is cleared and rebuilt.
            if (this.extensionTypeIndex.TryGetValue(typeExtensible, out var extensionTypes))
            {
                extensions.Clear();
                foreach (Type extensionType in extensionTypes)
                {
                    try
                    {
                        IExtension<T> newExtensible = (IExtension<T>)this.createInstancePool[extensionType]();

                        //要求有些扩展要求保存在固定盒子时，才可以加载进来
                        //比如 表格切片 扩展，只能在图片盒子加载进来，其他盒子加载的话会有问题
                        if (newExtensible is IMatchExtension matcher && !matcher.IsMatch(saveInfo))
                        {
                            continue;
                        }
                        
                        // SaveInfo is applied before the extension is added, so the collection
                        // only receives loaded extensions. A FatalSaveInfoException from
                        // SetSaveInfo lands in the catch below, and that extension is left out.
                        this.SetSaveInfo(newExtensible, saveInfo);
                        extensions.Add(newExtensible);
                    }
                    catch (Exception e)
                    {
                        // A failure skips only this extension type. It breaks into an attached
                        // debugger, is logged and added to the current exception package, and the
                        // loop moves on.
                        if (Debugger.IsAttached)
                        {
                            Debugger.Break();
                        }

                        Log.Error("error when create element extension", e);
                        SaveInfoExceptionPackage.CurrentExceptionPackage.Add(e);
                    }
                }
               
            }
        }

        /// <summary>
        /// Builds and filters extensions the same way but neither applies SaveInfo nor touches any
        /// collection; saveInfo is used only for IsMatch. Returns an empty list when nothing is
        /// indexed for T.
        /// </summary>
        public IList<IExtension<T>> CreateExtensions<T>(SaveInfo saveInfo) where T : IExtensible<T>
        {
            var ret = new List<IExtension<T>>();
            var typeExtensible = typeof(T);

            if(this.extensionTypeIndex.TryGetValue(typeExtensible, out var extensionTypes))
            {
                foreach(Type extensionType in extensionTypes)
                {
                    try
                    {
                        IExtension<T> newExtensible = (IExtension<T>)this.createInstancePool[extensionType]();

                        //要求有些扩展要求保存在固定盒子时，才可以加载进来
                        //比如 表格切片 扩展，只能在图片盒子加载进来，其他盒子加载的话会有问题
                        if (newExtensible is IMatchExtension matcher && !matcher.IsMatch(saveInfo))
                        {
                            continue;
                        }

                        ret.Add(newExtensible);
                    }
                    catch (Exception e)
                    {
                        if (Debugger.IsAttached)
                        {
                            Debugger.Break();
                        }

                        Log.Error("error when create element extension", e);
                        SaveInfoExceptionPackage.CurrentExceptionPackage.Add(e);
                    }
                }
            }

            return ret;
        }

        public bool TryGetSaveInfo<TTarget, TSaveInfo>(TTarget value, out TSaveInfo? saveInfo) where TTarget : new() where TSaveInfo : SaveInfo
        {
            // Only ISavable values are read. Anything else gives false and a null saveInfo.
            if (value is ISavable)
            {
                try
                {
                    // GetSaveInfo is found by name on the runtime type. If no public method has
                    // that name, the result is null and false is returned. A result of another
                    // type fails the cast and is rethrown below as a SaveInfoException naming the
                    // value and TTarget.
                    saveInfo = (TSaveInfo?)value.GetType().GetMethod("GetSaveInfo")?.Invoke(value, null);
                    return saveInfo != null;
                }
                catch (SaveInfoException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    throw new SaveInfoException($"获取[{value}]的SaveInfo时出错；{e.Message}", e, typeof(TTarget));
                }
            }

            saveInfo = default(TSaveInfo);
            return false;
        }

        public bool TryCreate<TTarget, TSaveInfo>(TSaveInfo saveInfo, out TTarget? value) where TTarget : class, new() where TSaveInfo : SaveInfo
        {
            // A null SaveInfo creates nothing and returns false without consulting any rule.
            if (saveInfo is null)
            {
                value = default(TTarget);
                return false;
            }

            // Rules run in registration order. A rule whose result is not a TTarget is passed
            // over, and the next matching rule is tried.
            foreach(ICreateRule rule in this.createRules.Where(rule => rule.Match(saveInfo)))
            {
                value = rule.Create(saveInfo) as TTarget;
                if(value != null)
                {
                    return true;
                }
            }

            var typeSaveInfo = saveInfo.GetType();

            // Falls back to the type index, walking from the SaveInfo's own type up through its
            // base types. Example: for a SaveInfo of type B deriving from A, with only A indexed,
            // B misses, A hits, and A's savable type is built. The walk ends after object.
            do
            {
                if(this.saveInfoTypeIndex.TryGetValue(typeSaveInfo, out var targetType))
                {
                    // This is a direct cast, so an indexed type that is not a TTarget throws
                    // InvalidCastException instead of returning false. TryCreate does not apply
                    // the SaveInfo to the new object.
                    value = (TTarget)this.createInstancePool[targetType]();
                    return true;
                }

                typeSaveInfo = typeSaveInfo.BaseType;
            } while(typeSaveInfo != null);

            value = default(TTarget);
            return false;
        }

        public void SetSaveInfo<TSaveInfo>(object value, TSaveInfo saveInfo) where TSaveInfo : SaveInfo
        {
            // Values that are not ISavable are ignored without error.
            if (!(value is ISavable))
            {
                return;
            }

            try
            {
                // The method is looked up by name and by the runtime type of saveInfo. If none is
                // found, or saveInfo is null, the resulting NullReferenceException goes to the
                // general branch below.
                value.GetType()
                    .GetMethod("SetSaveInfo", new[] { saveInfo!.GetType() })!.Invoke(value, new object[] { saveInfo });
            }
            catch (TargetInvocationException e)
            {
                // Exceptions thrown inside SetSaveInfo arrive wrapped by Invoke. Their inner
                // exception is rethrown as a FatalSaveInfoException, which propagates to the
                // caller.
                throw new FatalSaveInfoException(e.InnerException);
            }
            catch (Exception e)
            {
                // Other failures are not rethrown. The SaveInfo is attached to the exception,
                // which is then logged and collected in the current exception package.
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }


                e.Data.Add("SaveInfo", saveInfo);
                Log.Error("Error when SetSaveInfo", e);
                SaveInfoExceptionPackage.CurrentExceptionPackage.Add(e);
            }
        }

        /// <summary>
        /// The same property as AnimationSaveInfoExtension.AnimationFactory, read on each access,
        /// so Load registers animations into whichever factory it currently holds.
        /// </summary>
        private AnimationFactory AnimationFactory => Animation.Storage.AnimationSaveInfoExtension.AnimationFactory;
        private List<string> LoadedAssembly => loadedAssemblies;

        /// <summary>
        /// Pairs a predicate with a factory for one SaveInfo type behind the non-generic
        /// ICreateRule, so rules for different SaveInfo types share one list.
        /// </summary>
        private class CreateRule<TSaveInfo> : ICreateRule where TSaveInfo : SaveInfo
        {
            private readonly Predicate<TSaveInfo> predicate;
            private readonly Func<TSaveInfo, object> createFunc;

            public CreateRule(Predicate<TSaveInfo> predicate, Func<TSaveInfo, object> createFunc)
            {
                this.predicate = predicate;
                this.createFunc = createFunc;
            }

            public bool Match(SaveInfo saveInfo)
            {
                // Fails for null or for a SaveInfo of another type before the predicate runs, so
                // predicates never see null.
                return saveInfo is TSaveInfo typSaveInfo && this.predicate(typSaveInfo);
            }

            public object? Create(SaveInfo saveInfo)
            {
                // Returns null for a SaveInfo of another type. TryCreate treats a null result like
                // a non-TTarget result and moves on to the next rule.
                if (saveInfo is TSaveInfo typSaveInfo)
                {
                    return this.createFunc(typSaveInfo);
                }

                return null;
            }
        }

        private interface ICreateRule
        {
            bool Match(SaveInfo saveInfo);

            object? Create(SaveInfo saveInfo);
        }
    }
}
