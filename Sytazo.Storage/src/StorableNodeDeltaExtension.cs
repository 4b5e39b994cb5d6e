/*
 * Compares two StorableNode trees and builds a StorableNodeDelta tree for how node differs from
 * otherNode, where otherNode is the previous state. Children are matched by InternalKey. Keys
 * found only in otherNode become Delete deltas, keys found only in node become Add deltas, and
 * shared keys recurse. When key-by-key diffing is not possible (delta unsupported, a terminal node
 * or duplicate keys), the node is reported as a single Update.
 */
using System.Collections.Generic;
using System.Linq;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Linq;

namespace Sytazo.Storage
{
    internal static class StorableNodeDeltaExtension
    {
        /// <summary>
        /// Structural equality. Key, child count, leaf value, relative path and delta support must
        /// all match, then the children are compared pairwise.
        /// </summary>
        public static bool EqualsTo(this StorableNode node, StorableNode otherNode)
        {
            if (otherNode == null)
            {
                return false;
            }

            if (node.InternalKey != otherNode.InternalKey)
            {
                return false;
            }

            if (node.Children.Count != otherNode.Children.Count)
            {
                return false;
            }

            // StringValue is compared only for leaves; inner nodes are judged by their children.
            if (!node.HasChild && node.StringValue != otherNode.StringValue)
            {
                return false;
            }

            if (node.RelativePath != otherNode.RelativePath)
            {
                return false;
            }

            // A node without delta support never compares equal, not even to itself.
            if (!node.IsDeltaSupported || !otherNode.IsDeltaSupported)
            {
                return false;
            }

            var nodeChildren = node.Children.ToList();
            var otherNodeChildren = otherNode.Children.ToList();

            // Sorting by key makes the pairwise check order-insensitive, so children a,b and b,a
            // match here. Child counts were already checked as equal, so the index into
            // otherNodeChildren stays in range.
            nodeChildren.Sort((node1, node2) => string.Compare(node1.InternalKey, node2.InternalKey));
            otherNodeChildren.Sort((node1, node2) => string.Compare(node1.InternalKey, node2.InternalKey));

            for (var i = 0; i < nodeChildren.Count; ++i)
            {
                if(!nodeChildren[i].EqualsTo(otherNodeChildren[i]))
                    return false;
            }
            
            //如果是数组则需按顺序比较
            if ((node.IsArray || otherNode.IsArray) && node.Children.Count > 0)
            {
                var orderKey1 = node.Children.Select(x => x.InternalKey);
                var orderKey2 = otherNode.Children.Select(x => x.InternalKey);
                return orderKey1.SequenceEqual(orderKey2);
            }
            
            return true;
        }

        /// <summary>
        /// Copies the listed fields and then makes node's children the same instances that
        /// otherNode holds. The children are shared references, not clones.
        /// </summary>
        public static void FillFrom(this StorableNode node, StorableNode otherNode)
        {
            node.InternalKey = otherNode.InternalKey;
            node.AbsolutePath = otherNode.AbsolutePath;
            node.RelativePath = otherNode.RelativePath;
            node.Name = otherNode.Name;
            node.Value = otherNode.Value;
            node.DeltaSaveTerminalNode = otherNode.DeltaSaveTerminalNode;
            node.ConsistentName = otherNode.ConsistentName;
            node.IsArray = otherNode.IsArray;

            node.Children.Clear();
            otherNode.Children.ForEach(storableNode => { node.Children.Add(storableNode); });
        }

        [CanBeNull]
        public static StorableNodeDelta BuildNodeDelta(this StorableNode node, StorableNode otherNode)
        {
            // If either side lacks delta support, the node is rewritten whole before any
            // comparison.
            if (!node.IsDeltaSupported || !otherNode.IsDeltaSupported)
            {
                return new StorableNodeDelta(DeltaAction.Update) {StorableNode = node};
            }

            // null means no change, and the recursive caller below skips it.
            if (EqualsTo(node, otherNode))
            {
                return null;
            }

            var storableNodeDelta = new StorableNodeDelta(DeltaAction.Update) {StorableNode = node};

            // A terminal node on either side is saved whole, with no child deltas.
            if (node.DeltaSaveTerminalNode || otherNode.DeltaSaveTerminalNode)
            {
                return storableNodeDelta;
            }
            if (node.IsArray)
            {
                storableNodeDelta.IsOrderRequired = true;
            }

            var nodeChildren = node.Children.ToList();
            var otherNodeChildren = otherNode.Children.ToList();

            // Duplicate keys make key matching ambiguous, so the node falls back to a plain
            // update. The IsOrderRequired flag set above is lost along with the discarded delta.
            if (HasDuplicatedItem(nodeChildren) || HasDuplicatedItem(otherNodeChildren))
            {
                return new StorableNodeDelta(DeltaAction.Update) {StorableNode = node};
            }

            var nodeSet = new HashSet<string>(nodeChildren.Select(storableNode => storableNode.InternalKey));
            var deleteChildren = otherNodeChildren.Where(n => !nodeSet.Contains(n.InternalKey)).ToList();
            // After this removal, otherNodeChildren holds only keys that are also present in node.
            otherNodeChildren.RemoveAll(deleteChildren.Contains);
            
            var deleteChildDelta = deleteChildren.Select(n => new StorableNodeDelta(DeltaAction.Delete) {StorableNode = n}).ToList();
            storableNodeDelta.AddChild(deleteChildDelta);

            var otherNodeSet = new HashSet<string>(otherNodeChildren.Select(storableNode => storableNode.InternalKey));
            var addChildren = nodeChildren.Where(n => !otherNodeSet.Contains(n.InternalKey)).ToList();
            nodeChildren.RemoveAll(addChildren.Contains);
            
            var addChildDelta = addChildren.Select(n => new StorableNodeDelta(DeltaAction.Add) {StorableNode = n}).ToList();
            storableNodeDelta.AddChild(addChildDelta);

            // Keys are unique on both sides here, so each remaining child has exactly one
            // counterpart. Find and Remove consume it, and only non-null child deltas are kept.
            foreach (var newNode in nodeChildren)
            {
                var oldNode = otherNodeChildren.Find(n => n.InternalKey == newNode.InternalKey);
                otherNodeChildren.Remove(oldNode);
                var nodeDelta = newNode.BuildNodeDelta(oldNode);
                if (nodeDelta != null)
                {
                    storableNodeDelta.AddChild(nodeDelta);
                }
            }

            return storableNodeDelta;
        }

        internal static bool HasDuplicatedItem(this List<StorableNode> nodeChildren)
        {
            // Compares each child with every other child by key, which costs time quadratic in the
            // number of children. For keys a,b,a it returns true.
            return nodeChildren.Any(n => nodeChildren.Where(node => node != n).Any(s => s.InternalKey == n.InternalKey));
        }
    }
}
