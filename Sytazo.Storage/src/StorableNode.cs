/*
 * Tree node for stored data: a name, an optional value and an ordered list of children, with flags
 * for arrays, storable types and delta support. Constructors and AddChild build the tree either
 * from ready nodes or from name/value pairs that each become a leaf. StringValue formats the value
 * with the invariant culture and passes it through TextFileWriter.SafetyContent.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Sytazo.Storage
{
    /// <summary>
    /// 存储节点结构。
    /// </summary>
    public partial class StorableNode
    {
        /// <summary>
        /// 可存储的节点。
        /// </summary>
        public StorableNode()
        {
            Children = new List<StorableNode>();
        }

        /// <summary>
        /// 可存储的节点。
        /// </summary>
        public StorableNode(string name)
        {
            Name = name;
            Children = new List<StorableNode>();
        }

        /// <summary>
        /// 可存储的节点。
        /// </summary>
        /// <param name="node"></param>
        public StorableNode(StorableNode node)
        {
            // The wrapped node becomes the only child, and Name stays null.
            Children = new List<StorableNode> { node };
        }

        public StorableNode(string name, IEnumerable<KeyValuePair<string, object>> children)
        {
            Name = name;
            // Each pair becomes a childless leaf whose Name is the key and whose Value is the
            // value.
            Children = children.Select(p => new StorableNode(p.Key) { Value = p.Value }).ToList();
        }

        public StorableNode(string name, IList<StorableNode> children)
        {
            Name = name;
            // Keeps the caller's list itself rather than a copy, so later changes through either
            // reference are shared; a null list leaves Children null.
            Children = children;
        }

        public void AddChild(IEnumerable<KeyValuePair<string, object>> children)
        {
            // Replaces any existing children instead of appending to them.
            Children = children.Select(p => new StorableNode(p.Key) { Value = p.Value }).ToList();
        }

        public void AddChild(StorableNode node)
        {
            // Children is null only after the list constructor got null; it is recreated here. If
            // that constructor got a fixed-size list such as an array, Add throws
            // NotSupportedException.
            if (Children == null)
            {
                Children = new List<StorableNode>();
            }
            Children.Add(node);
        }

        public void AddChild(IList<StorableNode> children)
        {
            if (children == null || children.Count == 0)
                return;
            foreach (var child in children)
            {
                AddChild(child);
            }
        }

        public string GetChildValue(string name, string defaultValue = "")
        {
            if (Children == null)
            {
                return defaultValue;
            }
            // The first child whose Name matches exactly wins, and later children with the same
            // name are ignored. A matching child with a null Value gives an empty string, not
            // defaultValue.
            var node = Children.FirstOrDefault(c => c.Name == name);
            return node != null ? node.StringValue : defaultValue;
        }

        public string Name { get; set; }

        public object Value { get; set; }

        public string StringValue
        {
            get { return GetStringValue(); }
        }

        private string GetStringValue()
        {
            if (Value == null)
            {
                return string.Empty;
            }

            // The invariant culture keeps formatting stable across locales: a double 1.5 becomes
            // "1.5" even where the comma is the decimal separator.
            return TextFileWriter.SafetyContent(Convert.ToString(Value, CultureInfo.InvariantCulture));
        }

        public bool IsArray { get; set; }

        public bool IsEmpty
        {
            // True only with no value and no children; an empty string value still counts as
            // non-empty.
            get { return Value == null && !HasChild; }
        }

        internal bool IsStorableType { get; set; }

        public IList<StorableNode>? Children { get; private set; }

        public StorableNode? FirstNode
        {
            get { return Children?.FirstOrDefault(); }
        }

        public bool HasChild
        {
            // False both for a null list and for an empty one.
            get { return Children != null && Children.Any(); }
        }

        /// <summary>
        /// 该节点是否支持Delta操作
        /// </summary>
        internal bool IsDeltaSupported { get; set; } = true;

        /// <summary>
        /// True if this node is flagged itself, or if it has exactly one child and that child is
        /// flagged; grandchildren are not checked. Example: children [flagged] give true, while
        /// [flagged, flagged] give false.
        /// </summary>
        internal bool IsStorableTypeNode()
        {
            if (IsStorableType)
            {
                return true;
            }

            if (!HasChild)
            {
                return false;
            }

            // Children is non-null here, because HasChild has already returned true.
            if (Children.Count > 1)
            {
                return false;
            }

            return Children.First().IsStorableType;
        }
    }
}
