/*
 * Reads SaveInfoContractAttribute and SaveInfoMemberAttribute metadata from SaveInfo types and
 * their properties, caching attribute lookups per member and property arrays per type. Attributes
 * are read with inherit set to false, so inheritance is handled only by explicit walks up
 * BaseType. Those walks stop by different rules. Some end at the first type without a contract,
 * while the unique-identify lookup skips such types. The friendly name is not walked at all.
 */
using System;
using System.Linq;
using System.Reflection;
using Sytazo.Cache;

namespace Sytazo.Storage
{
    public static class SaveInfoBaseExtensions
    {
        private static readonly CachePool<MemberInfo, SaveInfoContractAttribute> ContractCache = new CachePool<MemberInfo, SaveInfoContractAttribute>(x => x.GetCustomAttribute<SaveInfoContractAttribute>(false), true);

        private static readonly CachePool<MemberInfo, SaveInfoMemberAttribute> MemberCache = new CachePool<MemberInfo, SaveInfoMemberAttribute>(x => x.GetCustomAttribute<SaveInfoMemberAttribute>(false), true);

        private static readonly CachePool<Type, PropertyInfo[]> PropertiesCache = new CachePool<Type, PropertyInfo[]>(x => x.GetProperties(), true);

        internal const string SaveInfoExtName = "SaveInfo";

        public static bool IsFallbackSaveInfo(this SaveInfo saveInfo)
        {
            // A SaveInfo whose OriginMetadata is a MetadataSaveInfo counts as fallback whatever
            // its type's contract says.
            if (saveInfo.OriginMetadata != null && saveInfo.OriginMetadata is MetadataSaveInfo)
            {
                return true;
            }
            
            return GetSaveInfoContractIsFallback(saveInfo.GetType());
        }

        private static bool GetSaveInfoContractIsFallback(Type type)
        {
            var storableAttribute = ContractCache[type];
            // True only if this type has a contract that marks itself fallback, or whose base does
            // by the same rule. The walk stops at the first type without a contract, so bases
            // beyond an unattributed type are never consulted.
            return storableAttribute != null && (storableAttribute.IsFallbackElement || GetSaveInfoContractIsFallback(type.BaseType));
        }

        public static string GetSaveInfoContractName(this SaveInfo saveInfo)
        {
            return GetSaveInfoContractName(saveInfo.GetType());
        }

        internal static string GetSaveInfoContractName(Type type)
        {
            var storableAttribute = ContractCache[type];

            // Without a contract the result is empty. With one, an unset Name falls back to the
            // type name with every "SaveInfo" substring removed, so ShapeSaveInfo gives Shape.
            return storableAttribute != null ? storableAttribute.Name ?? type.Name.Replace(SaveInfoExtName, string.Empty) : string.Empty;
        }

        public static string GetSaveInfoUniqueIdentifyMemberName(this SaveInfo saveInfo)
        {
            return GetSaveInfoUniqueIdentifyMemberName(saveInfo.GetType());
        }

        private static string GetSaveInfoUniqueIdentifyMemberName(Type type)
        {
            var storableAttribute = ContractCache[type];
            // Types without a contract are skipped and the search continues up the chain. A blank
            // name also defers to the base type. "" results when the chain ends at a type without
            // a contract.
            if (storableAttribute == null && type.BaseType != null)
            {
                return GetSaveInfoUniqueIdentifyMemberName(type.BaseType);
            }
            if (storableAttribute == null)
            {
                return "";
            }
            var unitName = storableAttribute.UniqueIdentifyMemberName ?? string.Empty;
            if (string.IsNullOrWhiteSpace(unitName) && type.BaseType != null)
            {
                return GetSaveInfoUniqueIdentifyMemberName(type.BaseType);
            }
            return unitName;
        }
        
        public static bool GetSaveInfoSubPropertyDeltaSaveEnable(this SaveInfo saveInfo)
        {
            return GetSaveInfoSubPropertyDeltaSaveEnable(saveInfo.GetType());
        }

        private static bool GetSaveInfoSubPropertyDeltaSaveEnable(Type type)
        {
            var storableAttribute = ContractCache[type];
            // True for a type without a contract. Otherwise this contract and every contract up
            // the contiguous chain must enable the flag, so one disabled contract makes the whole
            // result false.
            return storableAttribute == null || (storableAttribute.IsSubPropertyDeltaSaveEnabled && GetSaveInfoSubPropertyDeltaSaveEnable(type.BaseType));
        }

        public static string GetSaveInfoFallbackType(this SaveInfo saveInfo)
        {
            return GetSaveInfoFallbackType(saveInfo.GetType());
        }

        private static string GetSaveInfoFallbackType(Type type)
        {
            var storableAttribute = ContractCache[type];
            if (storableAttribute != null)
            {
                // A contract without FallbackSaveInfoType defers to its base type. A type without
                // a contract ends the search with an empty string.
                if (storableAttribute.FallbackSaveInfoType == null && type.BaseType != null)
                {
                    return GetSaveInfoFallbackType(type.BaseType);
                }
                if (storableAttribute.FallbackSaveInfoType != null)
                {
                    // Returns the fallback type's contract name rather than its CLR name, derived
                    // by the same rule as GetSaveInfoContractName.
                    return GetSaveInfoContractName(storableAttribute.FallbackSaveInfoType);
                }
            }
            return string.Empty;
        }

        public static SaveInfoType GetSaveInfoType(this SaveInfo saveInfo)
        {
            return GetSaveInfoType(saveInfo.GetType());
        }

        private static SaveInfoType GetSaveInfoType(Type type)
        {
            var storableAttribute = ContractCache[type];
            if (storableAttribute == null)
            {
                return SaveInfoType.Unset;
            }
            // Unset defers to the base type, but reaching a type without a contract returns Unset
            // immediately.
            if (storableAttribute.SaveInfoType == SaveInfoType.Unset)
            {
                if (type.BaseType != null)
                {
                    return GetSaveInfoType(type.BaseType);
                }
                return SaveInfoType.Unset;
            }
            return storableAttribute.SaveInfoType;
        }

        public static string GetSaveInfoFriendlyName(this SaveInfo saveInfo)
        {
            return GetSaveInfoFriendlyName(saveInfo.GetType());
        }

        private static string GetSaveInfoFriendlyName(Type type)
        {
            var storableAttribute = ContractCache[type];
            // FriendlyName is read from this exact type only, with no base-type walk.
            return storableAttribute != null ? storableAttribute.FriendlyName ?? string.Empty : string.Empty;
        }

        public static string GetSaveInfoMemberName(this SaveInfo saveInfo)
        {
            // The member attribute is looked up on the SaveInfo's own type rather than on a
            // property, using the same MemberInfo cache.
            var storableNode = MemberCache[saveInfo.GetType()];
            if (storableNode != null)
            {
                var name = storableNode.Name;
                if (string.IsNullOrWhiteSpace(name))
                {
                    var typeName = saveInfo.GetType().Name;
                    // A blank Name is derived from the type name when it ends in "SaveInfo", so
                    // CircleSaveInfo gives Circle. Other type names are returned unchanged.
                    return typeName.EndsWith(SaveInfoExtName, StringComparison.OrdinalIgnoreCase) ? typeName.Replace(SaveInfoExtName, string.Empty) : typeName;
                }
                return name;
            }
            return string.Empty;
        }

        public static bool GetMemberIsDeltaSupported(this PropertyInfo propertyInfo)
        {
            var attribute = MemberCache[propertyInfo];
            // Properties without a SaveInfoMemberAttribute count as delta-supported.
            return attribute != null ? attribute.IsDeltaSupported : true;
        }
        

        public static PropertyInfo[] GetMembers(this SaveInfo saveInfo, bool isRuntime = false)
        {
            // Keeps public properties marked with SaveInfoMemberAttribute. Runtime-only ones are
            // kept only when isRuntime is true. A new array is built on each call from the cached
            // property list.
            return PropertiesCache[saveInfo.GetType()].Where(p =>
            {
                var attribute = MemberCache[p];
                return attribute != null && (isRuntime || !attribute.IsRuntime);
            }).ToArray();
        }

        public static PropertyInfo[] GetAllMembers(this SaveInfo saveInfo)
        {
            return GetMembers(saveInfo, true);
        }
    }
}
