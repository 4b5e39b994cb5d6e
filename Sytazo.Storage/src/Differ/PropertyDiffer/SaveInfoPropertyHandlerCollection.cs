/*
 * Maps the registered member names of one SaveInfo type to property handlers and resolves keys
 * against them. Keys that still have a remainder are handed on to the matched handler's
 * AssignNext. The store builds one collection per type and hands out copies that are rebound to
 * each SaveInfo instance.
 */
using Sytazo.Storage.Differ.Utils;
using System.Collections.Generic;

namespace Sytazo.Storage.Differ.PropertyDiffer
{
    /// <summary>
    /// 根据 SaveInfo 类型聚合所有与 SaveInfo 有关的属性处理者
    /// </summary>
    internal class SaveInfoPropertyHandlerCollection
    {
        public SaveInfoPropertyHandlerCollection(string saveInfoContractName, IDictionary<string, SaveInfoPropertyHandler> propertyHandlers)
        {
            SaveInfoContractName = saveInfoContractName;
            PropertyHandlers = propertyHandlers;
        }
        /// <summary>
        /// 已调用情况
        /// </summary>
        public uint InvokeCount { get; private set; }

        private string SaveInfoContractName { get; }

        /// <summary>
        /// key: 属性在 SaveInfo 中注册用的名字
        /// 
        /// value: 属性处理者
        /// </summary>
        private IDictionary<string, SaveInfoPropertyHandler> PropertyHandlers { get; }

        /// <summary>
        /// 获取属性处理者的副本
        /// </summary>
        public SaveInfoPropertyHandlerCollection Copy(SaveInfo saveInfo)
        {
            // Every handler is copied onto the given instance, so the copy shares no handler state
            // with this collection and its InvokeCount starts at zero.
            IDictionary<string, SaveInfoPropertyHandler> dic = new Dictionary<string, SaveInfoPropertyHandler>();
            foreach (KeyValuePair<string, SaveInfoPropertyHandler> item in PropertyHandlers)
            {
                dic[item.Key] = item.Value.Copy(saveInfo);
            }

            return new SaveInfoPropertyHandlerCollection(SaveInfoContractName, dic);
        }

        public SaveInfoPropertyHandler GetHandler(string propertyName)
        {
            InvokeCount++;
            // 如果可以直接获取到，那证明是我们的目标，(普通属性)
            if (PropertyHandlers.TryGetValue(propertyName, out var handler))
            {
                return handler;
            }

            // 否则，我们选择以 . 左右的字符串解析
            PropertyKeyParser parser = new PropertyKeyParser(propertyName);
            // A leading part equal to the contract name is dropped and the remainder is parsed
            // again, so a key may be written with or without the contract name in front; an empty
            // contract name turns this off.
            if (!string.IsNullOrWhiteSpace(SaveInfoContractName) && parser.Current == SaveInfoContractName)
            {
                parser = new PropertyKeyParser(parser.Next);
            }
            // 如果可以解析到，那就进行下一次查询
            if (PropertyHandlers.TryGetValue(parser.Current, out var handlerParsed))
            {
                // With no remainder this property is the target; otherwise the handler walks on
                // into the nested object or list.
                if (string.IsNullOrWhiteSpace(parser.Next))
                {
                    return handlerParsed;
                }

                return handlerParsed.AssignNext(parser.Next);
            }

            // Unknown names return null rather than throwing; SelectSaveInfo turns that null into
            // an exception.
            return null;
        }
    }
}
