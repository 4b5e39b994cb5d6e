/*
 * Applies a delta tree to a node tree in place. The root delta must be an Update of a node with
 * the same InternalKey. Each child delta is sent by its action to a shared stateless updater that
 * adds, deletes or updates one child, and updates recurse into this same logic. For array nodes
 * the children are then reordered to follow the delta node's child order, and children absent from
 * that order are put back near their old positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sytazo.Storage
{
    internal static class StorableNodeDeltaUtils
    {
        private static readonly Lazy<NodeUpdater> AddNodeUpdater = new Lazy<NodeUpdater>(() => new AddUpdater());
        private static readonly Lazy<NodeUpdater> DeleteNodeUpdater = new Lazy<NodeUpdater>(() => new DeleteUpdater());
        private static readonly Lazy<NodeUpdater> UpdateNodeUpdater = new Lazy<NodeUpdater>(() => new UpdateUpdater());

        internal static StorableNode UpdateNodeWithDelta(StorableNode node, StorableNodeDelta delta)
        {
            if (delta.DeltaAction != DeltaAction.Update)
                throw new ArgumentException("delta 的根节点必须为update");

            if (node.InternalKey != delta.StorableNode.InternalKey)
                throw new ArgumentException("根节点的InternalKey必须为相同");

            // A delta with no child deltas and no order requirement copies the delta node's
            // content wholesale through FillFrom.
            if (!delta.IsOrderRequired && delta.Children.Count == 0)
            {
                node.FillFrom(delta.StorableNode);
                return node;
            }

            return StorableNodeCore(node, delta);
        }

        private static StorableNode StorableNodeCore(StorableNode node, StorableNodeDelta delta)
        {
            // 获得node的OldOrderList，即每次delta前的顺序
            var oldOrder = node.Children.Select(x => x.InternalKey).ToList();
            // Both key lists are taken before any child delta runs. oldOrder is the node's current
            // order, and newOrder is the target order from the delta's node.
            var newOrder = delta.StorableNode.Children.Select(x => x.InternalKey).ToList();
            foreach (var childDelta in delta.Children)
            {
                GetNodeUpdater(childDelta.DeltaAction).Update(node, childDelta);
            }

            if (node.IsArray || delta.StorableNode.IsArray)
            {
                // When HasDuplicatedItem reports duplicates, no reordering happens and the
                // children keep the order the updaters left, with added nodes at the end.
                if (!node.Children.ToList().HasDuplicatedItem())
                {
                    // 2. 在结构list中找出旧list中不包含新list中的节点，即Orignal节点,并在列表的过程记录下
                    var storableNodes = node.Children.ToDictionary(storableNode => storableNode.InternalKey);
                    // The kept "original" nodes are those that still exist but are not in the
                    // target order. For example, oldOrder [A,B,C], newOrder [C,A] and no deletes
                    // give [B].
                    var orignalNodes = oldOrder.Where(x => storableNodes.ContainsKey(x) && !newOrder.Contains(x))
                        .ToList();

                    // 首先把这个列表的children找出来，然后按照list里面的顺序add到
                    node.Children.Clear();

                    var newNodeList = new List<StorableNode>();
                    foreach (var child in delta.StorableNode.Children)
                    {
                        // Every key in the delta node's child list must exist among the current
                        // children, or the dictionary lookup throws KeyNotFoundException.
                        newNodeList.Add(storableNodes[child.InternalKey]);
                    }

                    // 塞入Orignal节点
                    // 3. 对于该Orignal节点，根据在id list中的首先位置插入
                    var count = orignalNodes.Count;
                    for (var i = 0; i < count; i++)
                    {
                        var upper = orignalNodes[i]; // 原老节点
                        // Continuing the example, B's old index is 1, which does not exceed
                        // newNodeList's count of 2. B is therefore inserted at index 1, giving
                        // [C,B,A].
                        var origIndex = oldOrder.IndexOf(upper); // 查找该老节点的旧位置
                        // An old index equal to the count still goes to Insert, which appends.
                        // Once an index exceeds the count, this node and every remaining original
                        // node are appended in order. The inner loop advances the shared i, so the
                        // outer loop then ends.
                        if (origIndex > newNodeList.Count)
                        {
                            for (; i < count; i++) // 当后续的节点都大于List，那么直接全部塞入List尾部
                            {
                                upper = orignalNodes[i];
                                newNodeList.Add(storableNodes[upper]);
                            }
                        }
                        else
                        {
                            // 当旧位置小于新的列表时，插入到该位置，那么后续的节点都应该小于位置，因此采用插入操作
                            // 4. 重复以上操作
                            newNodeList.Insert(origIndex, storableNodes[upper]);
                        }
                    }

                    // The children cleared above are restored from newNodeList in the computed
                    // order.
                    node.AddChild(newNodeList);
                }
            }

            return node;
        }

        /// <summary>
        /// Each updater is a lazily created single instance; an action other than Add, Delete or
        /// Update throws ArgumentException.
        /// </summary>
        private static NodeUpdater GetNodeUpdater(DeltaAction deltaAction)
        {
            switch (deltaAction)
            {
                case DeltaAction.Add:
                    return AddNodeUpdater.Value;
                case DeltaAction.Delete:
                    return DeleteNodeUpdater.Value;
                case DeltaAction.Update:
                    return UpdateNodeUpdater.Value;
                default:
                    throw new ArgumentException("没有实现该类型的Updater");
            }
        }

        private abstract class NodeUpdater
        {
            public abstract void Update(StorableNode node, StorableNodeDelta delta);
        }

        private class AddUpdater : NodeUpdater
        {
            public override void Update(StorableNode node, StorableNodeDelta delta)
            {
                // The new child goes to the end; its final position is fixed later only for
                // arrays.
                node.Children.Add(delta.StorableNode);
            }
        }

        private class DeleteUpdater : NodeUpdater
        {
            public override void Update(StorableNode node, StorableNodeDelta delta)
            {
                // Exactly one child must carry the delta's key; zero matches or several matches
                // throw InvalidOperationException.
                var storableNodeList = node.Children.Where(storableNode => storableNode.InternalKey == delta.StorableNode.InternalKey).ToList();
                if (storableNodeList.Count == 0)
                {
                    throw new InvalidOperationException("找不到对应的删除节点");
                }

                if (storableNodeList.Count > 1)
                {
                    throw new InvalidOperationException("存在重复的InternalKey");
                }

                node.Children.Remove(storableNodeList[0]);
            }
        }

        private class UpdateUpdater : NodeUpdater
        {
            public override void Update(StorableNode node, StorableNodeDelta delta)
            {
                // As in deletion, exactly one child with the delta's key must exist.
                var storableNodeList = node.Children.Where(storableNode => storableNode.InternalKey == delta.StorableNode.InternalKey).ToList();
                if (storableNodeList.Count == 0)
                {
                    throw new InvalidOperationException("找不到对应的更新节点");
                }

                if (storableNodeList.Count > 1)
                {
                    throw new InvalidOperationException("存在重复的InternalKey");
                }

                var storableNode = storableNodeList[0];
                // Value and both paths are always overwritten from the delta node.
                storableNode.Value = delta.StorableNode.Value;
                storableNode.AbsolutePath = delta.StorableNode.AbsolutePath;
                storableNode.RelativePath = delta.StorableNode.RelativePath;
                // Without child deltas or an order requirement, the children are replaced by the
                // delta node's children. Otherwise the update recurses through StorableNodeCore.
                if (!delta.IsOrderRequired && delta.Children.Count == 0)
                {
                    storableNode.Children.Clear();
                    storableNode.AddChild(delta.StorableNode.Children);
                    return;
                }

                StorableNodeCore(storableNode, delta);
            }
        }
    }
}
