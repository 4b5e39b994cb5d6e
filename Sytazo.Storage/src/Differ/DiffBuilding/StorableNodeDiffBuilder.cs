/*
 * Compares the before and after versions of one property node and returns a tree of
 * SaveInfoDiffExplain, or null when nothing changed. BuildDiff picks a strategy. Missing nodes
 * become Add or Delete. Equal nodes return null. Nodes without delta support, leaf values and
 * storable-type nodes are compared as whole strings through BuildTerminalDiff. Arrays go to
 * BuildArrayDiff, which pairs items by InternalKey. Plain objects pair children by Name and
 * recurse through a new builder per pair, then record any after-only children as additions. Every
 * string form comes from BuildNodeValue and the supplied converter.
 */
using System;
using System.Linq;
using System.Text;

namespace Sytazo.Storage.Differ.DiffBuilding
{
    /// <summary>
    ///     用于构建 <see cref="T:Sytazo.Storage.Differ.StorableNode" /> 对象变更的构建器。
    /// </summary>
    internal class StorableNodeDiffBuilder
    {
        /// <summary>
        ///     构造一个 <see cref="T:Sytazo.Storage.Differ.DiffBuilding.StorableNodeDiffBuilder" /> 对象的实例。
        /// </summary>
        /// <param name="preNode"> 变动前的节点。 </param>
        /// <param name="afterNode"> 变动后的节点。 </param>
        /// <param name="nodeConverter"> 对比时使用的转换器，该转换器用于将节点转换为可打印的字符串格式。 </param>
        /// <exception cref="System.InvalidOperationException">
        ///     <paramref
        ///         name="preNode" />
        ///     和
        ///     <paramref
        ///         name="afterNode" />
        ///     不是同一个属性。
        /// </exception>
        public StorableNodeDiffBuilder(StorableNode preNode, StorableNode afterNode,
            IStorableNodeConverter nodeConverter)
        {
            this.PreNode = preNode;
            this.AfterNode = afterNode;
            this.NodeConverter = nodeConverter;

            // Either node may be null to express an addition or a deletion, so the name check
            // applies only when both exist.
            if (preNode != null && afterNode != null && preNode.Name != afterNode.Name)
                throw new InvalidOperationException($"进行比较的两个节点必须是相同属性。{preNode.Name} & {afterNode.Name}");
        }

        /// <summary>
        ///     获取变动前的节点。
        /// </summary>
        public StorableNode PreNode { get; }

        /// <summary>
        ///     获取变动后的节点。
        /// </summary>
        public StorableNode AfterNode { get; }

        /// <summary>
        ///     获取在进行打印时使用的转换器，该转换器用于将节点转换为可打印的字符串格式。
        /// </summary>
        public IStorableNodeConverter NodeConverter { get; }

        /// <summary>
        ///     构建当前节点的对比信息。
        /// </summary>
        /// <returns> 一个用于描述节点对比信息的结构。 </returns>
        public SaveInfoDiffExplain BuildDiff()
        {
            // 新增 / 删除
            if (this.PreNode == null || this.AfterNode == null)
                return StorableNodeDiffBuilder.BuildTerminalDiff(this.PreNode, this.AfterNode, this.NodeConverter);

            // 完全相同
            if (this.PreNode.EqualsTo(this.AfterNode))
                return null;

            // 目前，差异对比功能主要为大型数据集设计，当无法支持时，直接回退到原始对比。
            if (!this.PreNode.IsDeltaSupported || !this.AfterNode.IsDeltaSupported)
            {
                // Arrays that cannot be delta-compared are rendered from their children
                // (peekChildNode true). Other nodes are rendered as a whole.
                if (this.PreNode.IsArray)
                    return StorableNodeDiffBuilder.BuildTerminalDiff(this.PreNode, this.AfterNode, this.NodeConverter,
                        true);
                return StorableNodeDiffBuilder.BuildTerminalDiff(this.PreNode, this.AfterNode, this.NodeConverter);
            }

            // 数组
            if (this.PreNode.IsArray)
                return StorableNodeDiffBuilder.BuildArrayDiff(this.PreNode, this.AfterNode, this.NodeConverter);

            // 没有下层属性。表示该属性对应的是一个基本类型。
            if (!this.PreNode.HasChild)
                return StorableNodeDiffBuilder.BuildTerminalDiff(this.PreNode, this.AfterNode, this.NodeConverter);

            // 存在下层属性，并且有类型信息，表示该属性是一个回存类型。不应该对其进行对比，而是直接比较其具体的整体类型是否发生变化。
            if (this.PreNode.IsStorableTypeNode())
                return StorableNodeDiffBuilder.BuildTerminalDiff(this.PreNode, this.AfterNode, this.NodeConverter, true);

            // 常规对象，对下层属性进行对比，检查值是否相同。这里的对比包括了深度属性的比较。
            var preList = this.PreNode.Children.ToList();
            var postList = this.AfterNode.Children.ToList();

            // This node is marked Update only as a container; the real changes live in its
            // children.
            var explain = new SaveInfoDiffExplain(this.PreNode.Name, DeltaAction.Update);
            // 先对比相同属性
            while (preList.Any())
            {
                var preChild = preList.First();
                // Children are paired by Name. An unmatched before-child gets a null partner, so
                // the recursive call reports a Delete. Removing the consumed pair from both lists
                // lets repeated names pair in order.
                var afterChild = postList.FirstOrDefault(n => n.Name == preChild.Name);

                var childDiff = new StorableNodeDiffBuilder(preChild, afterChild, this.NodeConverter).BuildDiff();

                explain.AddExplain(childDiff);
                preList.Remove(preChild);
                postList.Remove(afterChild);
            }

            // 对剩余新增项进行对比
            while (postList.Any())
            {
                var diff = postList.First();

                // Passing no peek flag makes BuildTerminalDiff default to true for additions, so
                // the new child's value is built from its own children.
                var childDiff = StorableNodeDiffBuilder.BuildTerminalDiff(null, diff, this.NodeConverter);
                explain.AddExplain(childDiff);

                postList.Remove(diff);
            }

            // 存在对比记录才返回
            return explain.Children.Any() ? explain : null;
        }

        /// <summary>
        /// Items are paired by InternalKey, not by position, so reordering alone produces no
        /// difference.
        /// </summary>
        private static SaveInfoDiffExplain BuildArrayDiff(StorableNode preNode, StorableNode afterNode,
            IStorableNodeConverter nodeConverter)
        {
            // 没有前置节点
            if (preNode.IsEmpty || afterNode.IsEmpty)
                return StorableNodeDiffBuilder.BuildTerminalDiff(preNode, afterNode, nodeConverter);

            // 对比其成员项，根据特征码进行对比。
            var firstPostChild = preNode.Children.First();
            // Only the first before-item is inspected. If it lacks a key or key name, the whole
            // array is compared as one rendered string.
            if (string.IsNullOrWhiteSpace(firstPostChild.InternalKey) ||
                string.IsNullOrWhiteSpace(firstPostChild.InternalKeyName))
                return StorableNodeDiffBuilder.BuildTerminalDiff(preNode, afterNode, nodeConverter, true);

            var preList = preNode.Children.ToList();
            var afterList = afterNode.Children.ToList();

            // IsArrayDiff marks this container as holding keyed items rather than named
            // properties.
            var explain = new SaveInfoDiffExplain(preNode.Name, DeltaAction.Update) {IsArrayDiff = true};

            // 先对比相同特征码项
            while (preList.Any())
            {
                var preChild = preList.First();
                // Before-items with no matching key become Delete entries. Matched after-items are
                // removed so that what remains later are additions.
                var afterChild = afterList.FirstOrDefault(n => n.InternalKey == preChild.InternalKey);

                var childDiff = new StorableNodeDiffBuilder(preChild, afterChild, nodeConverter).BuildDiff();

                if (childDiff != null)
                {
                    // Setting the key name and value makes BuildPath render the item as, for
                    // example, "Items[Id=5]", which identifies it among its siblings. Unchanged
                    // items yield null and are dropped by AddExplain.
                    childDiff.SelectPropertyName = preChild.InternalKeyName;
                    childDiff.SelectPropertyValue = preChild.InternalKey;
                }

                explain.AddExplain(childDiff);
                preList.Remove(preChild);
                afterList.Remove(afterChild);
            }

            // 对剩余新增项进行对比
            while (afterList.Any())
            {
                var diff = afterList.First();

                // New array items are rendered with peekChildNode false: a node that has children
                // is rendered whole through the converter, otherwise its StringValue is used.
                var childDiff = StorableNodeDiffBuilder.BuildTerminalDiff(null, diff, nodeConverter, false);

                if (childDiff != null)
                {
                    childDiff.SelectPropertyName = diff.InternalKeyName;
                    childDiff.SelectPropertyValue = diff.InternalKey;
                }

                explain.AddExplain(childDiff);
                afterList.Remove(diff);
            }

            // 存在对比记录才返回
            return explain.Children.Any() ? explain : null;
        }

        /// <summary>
        /// peekChildNode null means "use the default for the case": true for additions, false for
        /// deletions and updates.
        /// </summary>
        private static SaveInfoDiffExplain BuildTerminalDiff(StorableNode preNode, StorableNode afterNode,
            IStorableNodeConverter nodeConverter, bool? peekChildNode = null)
        {
            // 同一个引用，一定不存在变化。
            if (ReferenceEquals(preNode, afterNode))
                return null;

            // 新增
            if (preNode == null && afterNode != null)
            {
                peekChildNode ??= true;

                return new SaveInfoDiffExplain(afterNode.Name, DeltaAction.Add)
                {
                    NewValue = StorableNodeDiffBuilder.BuildNodeValue(afterNode, nodeConverter, peekChildNode.Value)
                };
            }

            // 删除
            if (preNode != null && afterNode == null)
            {
                return new SaveInfoDiffExplain(preNode.Name, DeltaAction.Delete)
                {
                    OldValue = StorableNodeDiffBuilder.BuildNodeValue(preNode, nodeConverter, peekChildNode ?? false)
                };
            }

            if (preNode == null || afterNode == null)
                return null;

            // Updates compare rendered strings only, so two nodes that differ but render
            // identically produce no entry.
            var preValue =
                StorableNodeDiffBuilder.BuildNodeValue(preNode, nodeConverter, peekChildNode ?? false);
            var afterValue =
                StorableNodeDiffBuilder.BuildNodeValue(afterNode, nodeConverter, peekChildNode ?? false);

            // The comparison is ordinal, so differences in case or culture count as changes.
            return string.Equals(preValue, afterValue, StringComparison.Ordinal)
                ? null
                : new SaveInfoDiffExplain(afterNode.Name, DeltaAction.Update)
                {
                    OldValue = preValue,
                    NewValue = afterValue
                };
        }

        /// <summary>
        /// When peeking with several children, each child is rendered and followed by a line break,
        /// so two children "a" and "b" give "a", newline, "b", newline.
        /// </summary>
        private static string BuildNodeValue(StorableNode node, IStorableNodeConverter nodeConverter, bool peekChildNode)
        {
            // Simple 的节点则表示该属性不存在深度结构；可以直接序列化为字符串格式。
            if (node.HasChild && peekChildNode)
            {
                // 对于集合，可能包含多个子节点，将所有的项序列化后使用行进行分割。
                if (node.Children.Count > 1)
                {
                    var builder = new StringBuilder();
                    foreach (var child in node.Children)
                    {
                        var candidate = nodeConverter.DeparseValue(child);
                        builder.AppendLine(candidate);
                    }

                    return builder.ToString();
                }

                // A single child is rendered directly, with no trailing line break.
                return nodeConverter.DeparseValue(node.FirstNode);
            }

            // Complex 的节点则表示该属性存在深度结构；需要序列化为等效字典对象的完整格式。
            return node.HasChild
                ? nodeConverter.DeparseValue(node)
                : node.StringValue;
        }
    }
}
