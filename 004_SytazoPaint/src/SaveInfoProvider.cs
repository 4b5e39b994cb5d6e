/*
 * Keeps process-wide registries that turn saved data into live objects and fill them again, and
 * Load fills these registries by scanning an assembly. TryCreate first tries the create rules that
 * callers registered, in registration order. If none matches, it falls back to the type mapping
 * that Load found, walking up the save-info class chain. An extension collection is rebuilt from
 * the extension types Load found for its owner type. Every value, extensions included, is filled
 * by calling its SetSaveInfo through reflection. Load must run for an assembly before its types
 * can be created this way.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using Sytazo.Paint.Effects.Animations;
using Sytazo.Paint.Images;
using Sytazo.Storage;

namespace Sytazo.Paint
{
    public class SaveInfoProvider
    {
        /// <summary>
        /// Checked before the type mapping; the first rule whose Match passes decides the result.
        /// </summary>
        private static readonly IList<ICreateRule> Rules = new List<ICreateRule>();
        /// <summary>
        /// Maps a save-info type to the element type built from it; the first element type found is
        /// kept and later ones are ignored.
        /// </summary>
        private static readonly IDictionary<Type, Type> SaveInfoElementMapping = new Dictionary<Type, Type>();
        /// <summary>
        /// Maps an owner type to the extension types created for it; each type appears at most once
        /// per list.
        /// </summary>
        private static readonly IDictionary<Type, IList<Type>> SaveInfoExtensionMapping = new Dictionary<Type, IList<Type>>();

        /// <summary>
        /// Collects animation types during Load and later builds animations from the key stored in
        /// AnimationSaveInfo.Type.
        /// </summary>
        private static readonly AnimationFactory AnimationFactory = new AnimationFactory();

        public static void Load(Assembly assembly)
        {
            // Every type is tested both as an animation and as a savable, so one type can end up
            // in the animation factory and in one of the mappings.
            foreach (var type in assembly.GetTypes())
            {
                if (AnimationFactory.IsAppropriateAnimation(type))
                {
                    AnimationFactory.RegisterAnimation(type);
                }

                Type saveInfoType;
                // A type that passes the ISavable<> test is never registered as an extension, even
                // if it would also pass the extension test below.
                if (type.TryGetSaveInfoType(typeof(ISavable<>), out saveInfoType))
                {
                    if (!SaveInfoElementMapping.ContainsKey(saveInfoType))
                    {
                        SaveInfoElementMapping.Add(saveInfoType, type);
                    }
                }
                else
                {
                    Type extensionInterfaceType, extensionSavaleType;
                    if (type.TryGetInterfaceGenericType(typeof(IExtension<>), out extensionInterfaceType) &&
                        type.TryGetSaveInfoType(typeof(IExtensionSavable<>), out extensionSavaleType))
                    {
                        IList<Type> types;
                        if (SaveInfoExtensionMapping.TryGetValue(extensionInterfaceType, out types))
                        {
                            if (!types.Contains(type))
                            {
                                types.Add(type);
                            }
                            else if (Debugger.IsAttached)
                            {
                                // A repeated type is skipped silently in normal runs but throws
                                // under a debugger, so loading the same assembly twice while
                                // debugging fails here.
                                throw new ArgumentException();
                            }
                        }
                        else
                        {
                            // The list is created on the first extension seen for this owner type.
                            SaveInfoExtensionMapping.Add(extensionInterfaceType, new List<Type>(){type});
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The default predicate only checks for null, so this rule matches every save info of type
        /// TSaveInfo or a subclass.
        /// </summary>
        public static void RegisterCreateRule<TSaveInfo>(Func<TSaveInfo, object> createFunc) where TSaveInfo : SaveInfo
        {
            Rules.Add(new CreateRule<TSaveInfo>((TSaveInfo saveinfo) => saveinfo != null, createFunc));
        }

        public static void RegisterCreateRule<TSaveInfo>(Predicate<TSaveInfo> predicate, Func<TSaveInfo, object> createFunc) where TSaveInfo : SaveInfo
        {
            Rules.Add(new CreateRule<TSaveInfo>(predicate, createFunc));
        }

        /// <summary>
        /// Pushes one save info into every extension already in the collection; extensions that are
        /// not ISavable are skipped inside SetSaveInfo.
        /// </summary>
        public static void SetExtensions<T>(SaveInfo saveInfo, ExtensionCollection<T> extensions) where T : IExtensible<T>
        {
            foreach (var extension in extensions)
            {
                SetSaveInfo(extension, saveInfo);
            }
        }

        /// <summary>
        /// If no extension types are registered for T, the collection is left untouched. Otherwise
        /// it is emptied and refilled with a new instance of each registered type, in registration
        /// order, each filled from the same save info.
        /// </summary>
        public static void CreateExtensions<T>(SaveInfo saveInfo, ExtensionCollection<T> extensions) where T : IExtensible<T>
        {
            var type = typeof (T);
            IList<Type> saveInfoExtensionTypes;
            if (SaveInfoExtensionMapping.TryGetValue(type, out saveInfoExtensionTypes))
            {
                extensions.Clear();
                foreach (var saveInfoExtensionType in saveInfoExtensionTypes)
                {
                    var extension = saveInfoExtensionType.Create<IExtension<T>>();
                    SetSaveInfo(extension, saveInfo);
                    extensions.Add(extension);
                }
            }
        }

        public static bool TryGetSaveInfo<TTarget, TSaveInfo>(TTarget value, out TSaveInfo saveInfo)
            where TTarget : new()
            where TSaveInfo : SaveInfo
        {
            // The value is checked against the non-generic ISavable, then GetSaveInfo is looked up
            // by name on its runtime type.
            if (value is ISavable)
            {
                try
                {
                    saveInfo = (TSaveInfo) value.GetType().GetMethod("GetSaveInfo").Invoke(value, null);
                    return true;
                }
                catch (NullReferenceException)
                {
                    // When no GetSaveInfo method exists, GetMethod returns null and invoking it
                    // throws the NullReferenceException caught here; other exceptions, such as a
                    // failed cast to TSaveInfo, still propagate.
                    saveInfo = null;
                    return false;
                }
            }
            else
            {
                saveInfo = null;
                return false;
            }
        }

        public static bool TryCreate<TTarget, TSaveInfo>(TSaveInfo saveInfo, out TTarget value) where TTarget : class, new() where TSaveInfo : SaveInfo
        {
            if (saveInfo == null)
            {
                value = null;
                return false;
            }

            // Rules are tried in registration order and only the first match runs. A match returns
            // true even when the created object is not a TTarget and value ends up null.
            foreach (var rule in Rules.Where(rule => rule.Match(saveInfo)))
            {
                value = rule.Create(saveInfo) as TTarget;
                return true;
            }

            var type = saveInfo.GetType();
            // Walks from the runtime type up to object, so a subclass without its own mapping is
            // built as the element of its nearest mapped base. For example, a HardPenInkSaveInfo
            // with only ElementSaveInfo mapped yields the element type mapped to ElementSaveInfo.
            do
            {
                Type valueType;
                if (SaveInfoElementMapping.TryGetValue(type, out valueType))
                {
                    // The save info is not passed to Create, so the new instance is still empty;
                    // filling it is left to SetSaveInfo.
                    value = valueType.Create<TTarget>();
                    return true;
                }
                type = type.BaseType;
            } while (type != null);

            value = null;
            return false;
        }

        internal static string GetAnimationTypeKey(IAnimation animation)
        {
            return AnimationFactory.GetAnimationKey(animation);
        }

        internal static IAnimation CreateAnimation(AnimationSaveInfo saveInfo)
        {
            // Any failure, including an unknown Type key, becomes a null animation, so callers
            // must handle null.
            try
            {
                return AnimationFactory.CreateNewAnimation(saveInfo.Type);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static void SetSaveInfo<TSaveInfo>(object value, TSaveInfo saveInfo) where TSaveInfo : SaveInfo
        {
            // Values that are not ISavable are ignored without error.
            if (!(value is ISavable))
            {
                return;
            }

            try
            {
                // The SetSaveInfo overload is chosen by the runtime type of saveInfo, not by
                // TSaveInfo.
                value.GetType().GetMethod("SetSaveInfo", new[] { saveInfo.GetType() }).Invoke(value, new object[] { saveInfo });
            }
            catch (TargetInvocationException e)
            {
                // Exceptions thrown inside SetSaveInfo arrive wrapped by reflection; they are
                // rethrown with the inner exception inside FatalSaveInfoException.
                throw new FatalSaveInfoException(e.InnerException);
            }
            catch (Exception e)
            {
                // Lookup failures, such as no matching SetSaveInfo leading to a null method, are
                // only logged, so the value stays unfilled and the caller continues.
                IO.Log.Error(e);

                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }
            }
        }

        /// <summary>
        /// Pairs a typed predicate with a typed factory, so rules for different save-info classes
        /// can sit in one list.
        /// </summary>
        private class CreateRule<TSaveInfo> : ICreateRule where TSaveInfo : SaveInfo
        {
            private readonly Predicate<TSaveInfo> _predicate;
            private readonly Func<TSaveInfo, object> _createFunc;

            public CreateRule(Predicate<TSaveInfo> predicate, Func<TSaveInfo, object> createFunc)
            {
                _predicate = predicate;
                _createFunc = createFunc;
            }

            public bool Match(SaveInfo saveInfo)
            {
                // Save infos of another class never match, so the predicate only ever sees
                // TSaveInfo instances.
                var info = saveInfo as TSaveInfo;
                return info != null && _predicate(info);
            }

            public object Create(SaveInfo saveInfo)
            {
                var info = saveInfo as TSaveInfo;
                if (info != null)
                {
                    return _createFunc(info);
                }

                return null;
            }
        }

        private interface ICreateRule
        {
            bool Match(SaveInfo saveInfo);

            object Create(SaveInfo saveInfo);
        }
    }
}
