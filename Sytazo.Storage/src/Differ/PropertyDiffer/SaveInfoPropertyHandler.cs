/*
 * Reads and writes one reflected property of a SaveInfo object from a string value, and follows
 * dotted property keys into nested SaveInfo objects and into items of SaveInfo lists. Each handler
 * holds its target only through a weak reference, and it reads the parsers, the serialization type
 * and the logger from the shared store. SetValue turns the string into a value through the node
 * parsers that match the property type, after BuildNode has wrapped it into a node. When no node
 * parser fits, it uses the base type parser instead. AssignNext returns handlers for deeper keys;
 * for a list item it returns a copy carrying a list-item extension, so that SetValue then adds or
 * removes an item instead of replacing the whole property.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using Sytazo.Collections;
using Sytazo.Storage.Differ.Utils;
using Sytazo.Storage.PropertyParse;
using Sytazo.Storage.NodeParsers;
using Sytazo.Storage.Standard;
using Uri = Sytazo.Storage.Standard.Uri;

namespace Sytazo.Storage.Differ.PropertyDiffer
{
    /// <summary>
    /// 属性操作处理者。
    /// 
    /// 负责将字符串转为存储中对应的值，或对对象属性进行赋值。
    /// </summary>
    internal class SaveInfoPropertyHandler
    {
        /// <summary>
        /// Weak so that the handler, which may stay cached in the store, does not keep the SaveInfo
        /// alive; every access goes through GetTargetSaveInfo, which throws once the object is
        /// gone.
        /// </summary>
        private readonly WeakReference<SaveInfo> _saveInfoRef;

        public SaveInfoPropertyHandler(Type parentType, PropertyInfo propertyInfo, SaveInfo saveInfo, SaveInfoPropertyHandlerStore store)
        {
            _saveInfoRef = new WeakReference<SaveInfo>(saveInfo);
            ParentType = parentType;
            PropertyInfo = propertyInfo;
            Store = store;

            // Either accessor is null for a property without that accessor; SetValue then does
            // nothing and GetValue throws.
            Setter = propertyInfo.SetMethod;
            Getter = propertyInfo.GetMethod;
        }

        private IStorageDiffLogger Logger => Store.Logger;

        /// <summary>
        /// 已调用情况
        /// </summary>
        public uint InvokeCount { get; private set; }

        /// <summary>
        /// 属性 Setter 方法
        /// </summary>
        private MethodInfo Setter { get; }

        /// <summary>
        /// 属性 Getter 方法
        /// </summary>
        private MethodInfo Getter { get; }

        /// <summary>
        /// 宿主类型
        /// </summary>
        public Type ParentType { get; }

        /// <summary>
        /// 目标属性信息
        /// </summary>
        public PropertyInfo PropertyInfo { get; }

        /// <summary>
        /// 处理者仓库（节点解析器等）
        /// </summary>
        public SaveInfoPropertyHandlerStore Store { get; }

        /// <summary>
        /// 列表属性的 item 赋值的扩展
        /// </summary>
        private ListItemPropertyExtension ItemExtension { get; set; }

        /// <summary>
        /// 进行属性赋值前的保护动作（如果目标类型是列表，且含有 ItemExtension），则需要进行数据转换的操作。
        /// </summary>
        public void SetValue(string value)
        {
            // A property without a setter is skipped quietly and is not counted in InvokeCount.
            if (Setter == null) { return; }
            InvokeCount++;
            SaveInfo saveInfo = GetTargetSaveInfo();

            // A null value on a terminal list-item handler removes ItemExtension.ItemSaveInfo from
            // the list read through the getter, instead of assigning null to the property.
            if (value == null)
            {
                if (ItemExtension?.IsTerminal == true)
                {
                    ConvertToList().Remove(ItemExtension.ItemSaveInfo);
                    return;
                }
            }

            // Any other null is passed straight to the setter without parsing.
            if (value == null)
            {
                Setter.Invoke(saveInfo, new object[] {null});
                return;
            }

            // For a terminal list-item handler the string is parsed as the whole list type, and
            // only the first element of the result is appended to the live list. An empty result,
            // a null first element or a non-list result throws InvalidCastException.
            if (ItemExtension?.IsTerminal == true)
            {
                string propertyName = PropertyInfo.GetSaveInfoMemberName();
                IList valueParsed = ParseComplexValue(value) as IList;
                object parsedItem = valueParsed != null && valueParsed.Count > 0 ? valueParsed[0] : null;
                if (parsedItem != null)
                {
                    ConvertToList().Add(parsedItem);
                    return;
                }
                throw new InvalidCastException("没有将值正确转换为列表项中的一个。memberName:" + propertyName + ";value:" + value);
            }

            // Every matching parser parses the same node and its result is assigned in turn, so
            // with several parsers the value of the last one is what remains on the property.
            IEnumerable<IStorableNodeParser> parsers = Store.NodeParserFactory.SelectCanParse(PropertyInfo.PropertyType);
            if (parsers.Any())
            {
                StorableNode node = BuildNode(value);

                foreach (IStorableNodeParser parser in parsers)
                {
                    object invokeValue = parser.Parse(node, PropertyInfo.PropertyType, PropertyInfo);
                    Setter.Invoke(saveInfo, new[] { invokeValue });
                }
            }
            else
            {
                // Without a node parser the raw string goes straight to the base type parser and
                // no node is built.
                object invokeValue = BaseTypePropertyParser.Parse(PropertyInfo.PropertyType, value);
                Setter.Invoke(saveInfo, new[] { invokeValue });
            }
        }

        /// <summary>
        /// 获取属性值
        /// </summary>
        public object GetValue()
        {
            // Counted before the getter check, so a failing call still raises InvokeCount;
            // ConvertToList is counted here too because it reads through this method.
            InvokeCount++;
            if (Getter == null)
            {
                throw new InvalidOperationException("No getter of " + PropertyInfo.PropertyType.FullName);
            }

            SaveInfo saveInfo = GetTargetSaveInfo();
            return Getter.Invoke(saveInfo, EmptyArray<object>.Value);
        }

        /// <summary>
        /// Used by SelectSaveInfo to parse a selector value into this property's type, so that it
        /// can be compared with Equals.
        /// </summary>
        private object ParseBaseValue(string origin)
        {
            return BaseTypePropertyParser.Parse(PropertyInfo.PropertyType, origin);
        }

        /// <summary>
        /// Uses the same parser choice as SetValue, but returns the first parser's result instead
        /// of assigning it; the list-item path of SetValue relies on this.
        /// </summary>
        private object ParseComplexValue(string value)
        {
            IEnumerable<IStorableNodeParser> parsers = Store.NodeParserFactory.SelectCanParse(PropertyInfo.PropertyType);

            if (parsers.Any())
            {
                StorableNode node = BuildNode(value);

                foreach (IStorableNodeParser parser in parsers)
                {
                    return parser.Parse(node, PropertyInfo.PropertyType, PropertyInfo);
                }
            }
            else
            {
                return BaseTypePropertyParser.Parse(PropertyInfo.PropertyType, value);
            }

            throw new NotSupportedException("[SaveInfoPropertyHandler]无法将值转换成正确的类型 " + PropertyInfo.PropertyType.FullName + "。" + value);
        }

        /// <summary>
        /// Reads the property through GetValue, so the list must already exist; a null or non-IList
        /// value throws NotSupportedException and no list is created.
        /// </summary>
        private IList ConvertToList()
        {
            object proValue = GetValue();
            if (proValue is IList lst)
            {
                return lst;
            }
            else if (proValue == null)
            {
                throw new NotSupportedException("对于要操作具体项的列表，必须使用 IList 类型。实际类型是 NULL");
            }

            throw new NotSupportedException("对于要操作具体项的列表，必须使用 IList 类型。实际类型是: " + proValue.GetType().FullName);
        }

        /// <summary>
        /// 获取下一个属性处理者。执行到这，说明下一个依然不是最终属性/列表。
        /// </summary>
        /// <param name="key">属性选择器键</param>
        /// <returns></returns>
        public SaveInfoPropertyHandler AssignNext(string key)
        {
            // Called when the key still has a remainder after this property; a blank key throws
            // ArgumentNullException.
            if (string.IsNullOrWhiteSpace(key)) { throw new ArgumentNullException(nameof(key)); }

            // 当前的
            SaveInfo saveInfo = GetTargetSaveInfo();
            // Read directly through PropertyInfo, so this read is not counted in InvokeCount.
            object propertyValue = PropertyInfo.GetValue(saveInfo);
            // Generic enumerables are treated as lists whose first generic argument must be a
            // SaveInfo type, for example List<Foo> where Foo derives from SaveInfo.
            if (IsListProperty(PropertyInfo.PropertyType))
            {
                PropertyKeyParser nextKey = new PropertyKeyParser(key);

                Type itemType = PropertyInfo.PropertyType.GenericTypeArguments[0];
                if (!typeof(SaveInfo).IsAssignableFrom(itemType))
                {
                    throw new NotSupportedException("不支持列表 item 不是 SaveInfo 类型的处理. " + itemType.FullName);
                }

                // 最后一级 A.B.C.D ，我们判定为 A.B.C 是 IEnumerable<X> 类型，那么通过 D 选择筛选出来具体的列表
                // A.B.C.D => list[D]
                if (propertyValue is IEnumerable list)
                {
                    // The list is first copied into a List<SaveInfo>; a non-SaveInfo element
                    // throws during that copy, and the first item whose selector property matches
                    // the key is taken.
                    SaveInfo current = SelectSaveInfo(Store, Convert(list), nextKey);
                    // null 代表没有项可以进行建立操作了
                    if (current == null)
                    {
                        // With no matching item, a copy of this handler gets a list-item extension
                        // without an item, so a following SetValue with a value appends a new
                        // item. The copy is bound to the same SaveInfo, which keeps this possibly
                        // cached handler free of the extension.
                        SaveInfoPropertyHandler self = Copy(GetTargetSaveInfo());
                        self.ItemExtension =
                            new ListItemPropertyExtension(true, nextKey, null);
                        return self;
                    }

                    SaveInfoPropertyHandlerCollection handlerCollection = Store.GetHandler(current);
                    // When the selector ends the key, the copy carries the matched item;
                    // SetValue(null) then removes that item, and a value appends another item.
                    if (string.IsNullOrWhiteSpace(nextKey.Next))
                    {
                        SaveInfoPropertyHandler self = Copy(GetTargetSaveInfo());
                        self.ItemExtension = new ListItemPropertyExtension(true, nextKey, current);
                        return self;
                    }

                    // Otherwise the key is resolved by the matched item's own handler collection.
                    return handlerCollection.GetHandler(key);
                }

                // Reached when the list property holds null, since null is not an IEnumerable.
                throw new InvalidOperationException("列表项转换失败");
            }
            else if (propertyValue is SaveInfo next)
            {
                // A plain SaveInfo property: the remaining key is resolved against handlers bound
                // to that nested object.
                SaveInfoPropertyHandlerCollection handlerCollection = Store.GetHandler(next);
                return handlerCollection.GetHandler(key);
            }

            // Null values and non-SaveInfo values both end here.
            string typeName = propertyValue?.GetType().FullName ?? "NULL";
            throw new NotSupportedException("不支持非 SaveInfo 的处理; propertyValue 类型为 " + typeName);
        }

        /// <summary>
        /// 查找选择器中指示的 <see cref="SaveInfo"/>
        /// </summary>
        internal static SaveInfo SelectSaveInfo(SaveInfoPropertyHandlerStore store,
            IList<SaveInfo> list, PropertyKeyParser key)
        {
            // Linear search in list order; each item's selector property is read through that
            // item's own handler and compared with the selector value parsed into the same
            // property type.
            foreach (SaveInfo item in list)
            {
                // GetHandler may build and cache the handlers for the item's type on first use.
                SaveInfoPropertyHandler itemHandler = store.GetHandler(item).GetHandler(key.PropertySelectorKey);
                if (itemHandler == null)
                {
                    throw new InvalidOperationException(
                        $"Cannot find {key} in list of {item.GetType().Name};");
                }
                object itemProperty = itemHandler.GetValue();
                object target = itemHandler.ParseBaseValue(key.PropertySelectorValue);

                // Both null counts as a match and exactly one null never matches; otherwise Equals
                // decides, so a parsed int 3 matches a property holding 3.
                if (itemProperty == null && target == null)
                {
                    return item;
                }
                else if (itemProperty != null && target != null)
                {
                    if (itemProperty.Equals(target))
                    {
                        return item;
                    }
                }
            }
            // Null tells AssignNext that no item matched.
            return null;
        }

        /// <summary>
        /// Keeps the type, property and store, but is rebound to another SaveInfo; InvokeCount and
        /// ItemExtension start fresh.
        /// </summary>
        public SaveInfoPropertyHandler Copy(SaveInfo saveInfo)
        {
            return new SaveInfoPropertyHandler(ParentType, PropertyInfo, saveInfo, Store);
        }

        /// <summary>
        /// 获取由当前处理者封装的 SaveInfo. 但若当前 SaveInfo 已经释放，则会抛出异常
        /// </summary>
        private SaveInfo GetTargetSaveInfo()
        {
            // TryGetTarget fails once the SaveInfo has been garbage collected, and that case is
            // reported as disposed.
            if (_saveInfoRef.TryGetTarget(out var target)) { return target; }
            throw new InvalidOperationException("SaveInfo instance has been disposed. ParentType:" + ParentType.FullName + "; Property:" + PropertyInfo.Name + ";");
        }

        private IList<SaveInfo> Convert(IEnumerable list)
        {
            List<SaveInfo> serializedObjects = new List<SaveInfo>();
            foreach (object item in list)
            {
                if (item is SaveInfo info)
                {
                    serializedObjects.Add(info);
                }
                else
                {
                    throw new NotSupportedException($"列表中存在不是 SaveInfo 的项。[{item?.GetType().FullName}] {item}");
                }
            }
            return serializedObjects;
        }

        /// <summary>
        /// 是否属于列表属性
        /// </summary>
        private bool IsListProperty(Type type)
        {
            // True for generic enumerables such as List<T>; string and int[] give false because
            // they have no generic type arguments.
            return typeof(IEnumerable).IsAssignableFrom(type) && type.GenericTypeArguments.Any();
        }

        /// <summary>
        /// 获取数组列表的托底类型
        /// </summary>
        private Type GetArrayType(Type listType, Type itemType, PropertyInfo listTypeProperty)
        {
            // FallbackArray<T> is chosen when the property's SaveInfoMember attribute asks for it
            // or the list type implements IFallbackArray; in every other case List<T> is used.
            if (listTypeProperty?.GetCustomAttribute<SaveInfoMemberAttribute>()
                ?.IsFallbackArray == true)
            {
                return typeof(FallbackArray<>).MakeGenericType(itemType);
            }

            if (typeof(IFallbackArray).IsAssignableFrom(listType))
            {
                return typeof(FallbackArray<>).MakeGenericType(itemType);
            }

            return typeof(List<>).MakeGenericType(itemType);
        }

        /// <summary>
        /// 将值字符串转换为节点，用于其他存储格式的节点解析器进行解析。
        /// </summary>
        private StorableNode BuildNode(string value)
        {
            // 注意：值如果不存在数值外壳，那么解析后的节点为空标识的对象
            // 因此目前采取的办法如下
            // 如果属性为基础类型，则直接选择解析，不进行封装
            // 如果属性为 SaveInfo、复合类，则对数据强制添加封装即可
            if (IsStorageCustomEncodingType(PropertyInfo.PropertyType))
            {
                // 对内部编码类型不包装，直接用它解析。
                return new StorableNode(PropertyInfo.Name) { Value = value };
            }

            // The value is wrapped in a root named after the property before it is parsed, so with
            // Xml and a property named Items the value v becomes <Items>v</Items>.
            if (IsStorageCompoundType(PropertyInfo.PropertyType) || typeof(SaveInfo).IsAssignableFrom(PropertyInfo.PropertyType)
                                                                 || IsListProperty(PropertyInfo.PropertyType))
            {
                // 对于存储中的复合类型，他应当是作为其他数值的外壳的。
                // 因此我们需要将它封装，这样我们才可以进行存储解析
                string fakeXml = SerializationStringWrapperHelper.Wrap(value, PropertyInfo.Name, Store.SerializationType);
                return Store.NodeParserFactory.ParseValue(fakeXml);
            }

            // Other types are parsed as given. An XmlException falls back to a node holding the
            // raw string and is logged as a warning; other exceptions propagate.
            try
            {
                // 基础类型存储进去也得是封装过的
                StorableNode result = Store.NodeParserFactory.ParseValue(value);
                if (typeof(IStorableType).IsAssignableFrom(PropertyInfo.PropertyType))
                {
                    // 复合类型、扩展类型会直接解析成数值，我们需要再包装为节点，为解析做好准备
                    return new StorableNode(result);
                }
                return result;
            }
            catch (XmlException e)
            {
                // node 里没有数值，则它会被认为写入空的数值
                Logger.Warn("BuildNode", $"字符串解析成 Node ({PropertyInfo.PropertyType.FullName} {PropertyInfo.Name}) 时出现异常。{value}", e);
                // 所以需要将数值添加进去
                return new StorableNode(PropertyInfo.Name) { Value = value };
            }
        }

        /// <summary>
        /// Uri, EncodedType, ActionType and their subclasses count as custom-encoded, so their
        /// string is kept unparsed as the node value.
        /// </summary>
        private bool IsStorageCustomEncodingType(Type propertyType)
        {
            // 是特殊数据类型，且有内部编码格式，那么解析时对它采取特定的解析方式
            // 复合类型会进行展开解析(所以特定规则中不存在)，而这些外部类型会被原样解析
            if (typeof(Uri).IsAssignableFrom(propertyType))
            {
                return true;
            }

            if (typeof(EncodedType).IsAssignableFrom(propertyType))
            {
                return true;
            }

            if (typeof(ActionType).IsAssignableFrom(propertyType))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 复合特殊数据类型&对象构成的
        /// </summary>
        private bool IsStorageCompoundType(Type propertyType)
        {
            // Only CompoundType and its subclasses count here; SaveInfo types and lists are
            // checked separately in BuildNode.
            if (typeof(CompoundType).IsAssignableFrom(propertyType))
            {
                return true;
            }

            return false;
        }
    }
}
