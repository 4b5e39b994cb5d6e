/*
 * Caches property handler collections per SaveInfo runtime type and carries the node parser
 * factory, the serialization type and the logger that every handler reads through its Store
 * property. The first request for a type builds handlers bound to that instance and caches them.
 * Later requests for the same type return a copy rebound to the requested instance, so the
 * returned handlers target the SaveInfo that was asked for.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using Sytazo.Storage.NodeParsers;
using Sytazo.Storage.Differ.Utils;

namespace Sytazo.Storage.Differ.PropertyDiffer
{
    /// <summary>
    /// 保存属性处理者的容器
    /// </summary>
    internal class SaveInfoPropertyHandlerStore
    {
        public SaveInfoPropertyHandlerStore(StorableNodeParserFactory nodeParserFactory, SaveInfoDiffProvider.SerializationType serializationType, IStorageDiffLogger logger)
        {
            Logger = logger;
            SerializationType = serializationType;
            NodeParserFactory = nodeParserFactory;
            Handlers = new ConcurrentDictionary<Type, SaveInfoPropertyHandlerCollection>();
        }

        internal IStorageDiffLogger Logger { get; private set; }

        /// <summary>
        /// key: SaveInfo 类型
        /// 
        /// value: 属性处理者列表
        /// </summary>
        public IDictionary<Type, SaveInfoPropertyHandlerCollection> Handlers { get; }

        public StorableNodeParserFactory NodeParserFactory { get; }

        public SaveInfoDiffProvider.SerializationType SerializationType { get; }

        public SaveInfoPropertyHandlerCollection GetHandler(SaveInfo saveInfo)
        {
            Type saveInfoType = saveInfo.GetType();
            if (Handlers.TryGetValue(saveInfoType, out var handler))
            {
                return handler.Copy(saveInfo);
            }

            // 当前类型的属性处理者
            SaveInfoContractAttribute attr = saveInfoType.GetCustomAttribute<SaveInfoContractAttribute>();
            IDictionary<string, SaveInfoPropertyHandler> propertyHandlers = BuildPropertyHandlers(saveInfoType, saveInfo);

            // Without a SaveInfoContract attribute the contract name is empty, which turns off
            // prefix stripping in the collection.
            SaveInfoPropertyHandlerCollection collection = new SaveInfoPropertyHandlerCollection(attr?.Name ?? "", propertyHandlers);
            // The built collection itself is cached and returned, so the first caller's handlers
            // are the cached ones; their weak references keep the cache from holding that instance
            // alive.
            Handlers[saveInfoType] = collection;
            return collection;
        }

        private IDictionary<string, SaveInfoPropertyHandler> BuildPropertyHandlers(Type type, SaveInfo saveInfo)
        {
            IDictionary<string, SaveInfoPropertyHandler> handlers = new Dictionary<string, SaveInfoPropertyHandler>();

            // 从当前类型参与存储的 Public 属性中寻找目标属性
            foreach (PropertyInfo prop in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                SaveInfoMemberAttribute memberAttr = prop.GetCustomAttribute<SaveInfoMemberAttribute>();
                // Only public instance properties marked with SaveInfoMember take part. Each is
                // keyed by the attribute's Name, and a later property with the same name replaces
                // an earlier one.
                if (memberAttr == null) continue;

                SaveInfoPropertyHandler propHandler = new SaveInfoPropertyHandler(type, prop, saveInfo, this);
                handlers[memberAttr.Name] = propHandler;
            }

            return handlers;
        }
    }
}
