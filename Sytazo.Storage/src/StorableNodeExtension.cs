/*
 * Extension helpers on StorableNode: a recursive structural comparison, and lookups of the first
 * child whose name matches any of several names.
 */
using System;
using System.Globalization;
using System.Linq;

namespace Sytazo.Storage
{
    public static class StorableNodeExtension
    {
        /// <summary>
        /// Compares string values and then children position by position, recursively. Names are
        /// not compared, and child order matters.
        /// </summary>
        public static bool AreEquals(this StorableNode node, StorableNode otherNode)
        {
            if (otherNode == null)
                return false;
            if (node.Children.Count != otherNode.Children.Count)
                return false;
            if (node.StringValue != otherNode.StringValue)
                return false;

            for (var i = 0; i < node.Children.Count; i++)
            {
                if (!node.Children[i].AreEquals(otherNode.Children[i]))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// 从当前节点中，根据name获取子节点的字段值
        /// </summary>
        /// <param name="names">字段名称</param>
        public static T GetValue<T>(this StorableNode node, params string[] names)
        {
            // The first matching child in child order wins, whatever the order of names. For names
            // ("b","a") with children a then b, a's value is returned. No children or no match
            // gives default(T).
            if (!node.HasChild)
                return default(T);

            foreach (var child in node.Children)
            {
                if (!names.Contains(child.Name))
                    continue;
                return (T) Convert.ChangeType(child.Value, typeof(T), CultureInfo.InvariantCulture);
            }

            return default(T);
        }

        /// <summary>
        /// 从当前节点中，获取名称属于指定名称的第一个子节点
        /// </summary>
        public static StorableNode GetNode(this StorableNode node, params string[] names)
        {
            // Returns null when no child name matches.
            return node.Children.FirstOrDefault(child => names.Contains(child.Name));
        }
    }
}
