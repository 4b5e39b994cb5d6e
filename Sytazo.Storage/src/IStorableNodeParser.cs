/*
 * Converts a single property value to and from a StorableNode; CanParse checks the target type,
 * while CanDeparse checks the value itself.
 */
using System;
using System.Reflection;

namespace Sytazo.Storage
{
    /// <summary>
    /// 可储存节点解析器的接口。
    /// </summary>
    internal interface IStorableNodeParser
    {
        bool CanParse(Type type);
        bool CanDeparse(object value);
        object? Parse(StorableNode node, Type type, PropertyInfo property);
        void Deparse(string name, object? value, StorableNode node, PropertyInfo property);
    }
}
