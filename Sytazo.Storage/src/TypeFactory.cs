/*
 * Builds lookup tables from the exported types of this assembly and creates instances from them.
 * The static constructor fills three maps once. Complex types are grouped by the owning type and
 * key from their ComplexTypeAttribute. Action types are keyed by their ActionTypeAttribute key.
 * Each non-abstract storable type is mapped to itself. The TryCreate overloads look a type up,
 * build it with its parameterless constructor, and return false when there is no entry.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Sytazo.Storage.Standard;

namespace Sytazo.Storage
{
    internal static class TypeFactory
    {
        public static void LoadType()
        {
            var currentAssembly = Assembly.GetExecutingAssembly();
            var complexType = typeof(ComplexType);
            var actionType = typeof(ActionType);
            var storableType = typeof(IStorableType);

            // GetExportedTypes returns only public types, so non-public implementations are never
            // registered.
            foreach (var localType in currentAssembly.GetExportedTypes())
            {
                if (complexType.IsAssignableFrom(localType))
                {
                    var complexAttribute = localType.GetCustomAttribute<ComplexTypeAttribute>(false);
                    if (complexAttribute == null)
                    {
                        // continue skips the rest of the loop for this type, so a complex type
                        // without the attribute is not checked as an action or storable type
                        // either.
                        continue;
                    }

                    var belongToType = complexAttribute.Belong;
                    var key = complexAttribute.Key;

                    if (ComplexMapping.TryGetValue(belongToType, out var typeMapping))
                    {
                        // Add throws when two types share a key under the same owning type. The
                        // action and storable maps instead keep the first type found.
                        typeMapping.Add(key, localType);
                    }
                    else
                    {
                        ComplexMapping.Add(belongToType, new Dictionary<string, Type>
                        {
                            [key] = localType
                        });
                    }
                }

                if (actionType.IsAssignableFrom(localType))
                {
                    var actionTypeAttribute = localType.GetCustomAttribute<ActionTypeAttribute>(false);
                    if (actionTypeAttribute == null)
                    {
                        // As above, this also skips the storable check for this type.
                        continue;
                    }

                    var key = actionTypeAttribute.Key;
                    if (!ActionTypeMapping.ContainsKey(key))
                    {
                        ActionTypeMapping.Add(key, localType);
                    }
                }

                if (storableType.IsAssignableFrom(localType) && !localType.IsAbstract)
                {
                    // Storable types are keyed by themselves, so a lookup succeeds only for the
                    // exact concrete type; a base type or interface returns false.
                    var key = localType;
                    if (!StorableTypeMapping.ContainsKey(key))
                    {
                        StorableTypeMapping.Add(key, localType);
                    }
                }
            }
        }

        public static bool TryCreate(Type belong, string key, out ComplexType complexType)
        {
            if (ComplexMapping.TryGetValue(belong, out var typeMapping))
            {
                if (typeMapping.TryGetValue(key, out var localType))
                {
                    // Activator needs a public parameterless constructor; without one it throws
                    // instead of returning false.
                    complexType = (ComplexType)Activator.CreateInstance(localType);
                    return true;
                }
            }

            complexType = null;
            return false;
        }

        public static bool TryCreate<T>(Type key, out T storableType) where T : IStorableType
        {
            if (StorableTypeMapping.TryGetValue(key, out var localType))
            {
                storableType = (T)Activator.CreateInstance(localType);
                return true;
            }

            storableType = default(T);
            return false;
        }

        public static bool TryCreate(string key, out ActionType actionType)
        {
            if (ActionTypeMapping.TryGetValue(key, out var actionTypeResult))
            {
                // Every mapped type was checked to be assignable to ActionType when loaded, so the
                // as-cast matches for every entry.
                actionType = Activator.CreateInstance(actionTypeResult) as ActionType;
                return true;
            }

            actionType = null;
            return false;
        }

        #region Private Constructors

        static TypeFactory()
        {
            ComplexMapping = new Dictionary<Type, IDictionary<string, Type>>();
            StorableTypeMapping = new Dictionary<Type, Type>();
            ActionTypeMapping = new Dictionary<string, Type>();

            // The maps must exist before LoadType fills them, so they are created first.
            LoadType();
        }

        #endregion Private Constructors

        #region Private Fields

        /// <summary>
        /// The outer key is the owning type from the attribute and the inner key is the attribute's
        /// string key.
        /// </summary>
        private static readonly IDictionary<Type, IDictionary<string, Type>> ComplexMapping;
        private static readonly IDictionary<Type, Type> StorableTypeMapping;
        private static readonly IDictionary<string, Type> ActionTypeMapping;

        #endregion Private Fields
    }
}
