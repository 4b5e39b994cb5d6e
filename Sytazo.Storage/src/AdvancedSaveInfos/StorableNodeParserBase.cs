/*
 * Base class for node parsers bound to one value type T. CanParse and CanDeparse test T against
 * the given type or value, and the object-typed Parse and Deparse cast and forward to the abstract
 * DoParse and DoDeparse. StorableNodeParserBase narrows T to IStorableType.
 */
using System;
using System.Reflection;

namespace Sytazo.Storage.AdvancedSaveInfos
{
    /// <summary>
    /// 高级存储节点解析器
    /// </summary>
    public abstract class NodeParserBase<T>: IStorableNodeParser
    {
        protected abstract T DoParse(StorableNode node, Type type, PropertyInfo property);

        protected abstract void DoDeparse(string name, T value, StorableNode node, PropertyInfo property);

        public bool CanParse(Type type)
        {
            return typeof(T).IsAssignableFrom(type);
        }

        public bool CanDeparse(object value)
        {
            return value is T;
        }

        public object Parse(StorableNode node, Type type, PropertyInfo property)
        {
            return DoParse(node, type, property);
        }

        /// <summary>
        /// Any failure here, including a failed cast to T, is wrapped in StorageNodeException. The
        /// message names the member and its declaring type, with "&lt;NULL&gt;" when there is no
        /// property. Parse does no such wrapping.
        /// </summary>
        public void Deparse(string name, object value, StorableNode node, PropertyInfo property)
        {
            try
            {
                DoDeparse(name, (T)value, node, property);
            }
            catch (Exception e)
            {
                throw new StorageNodeException($"Name={name};DeclaringType={property?.DeclaringType?.FullName ?? "<NULL>"};Exception:{e.Message}", e);
            }
        }
    }

    public abstract class StorableNodeParserBase<T> : NodeParserBase<T> where T : IStorableType
    {
    }
}
