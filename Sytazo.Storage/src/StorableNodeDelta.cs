/*
 * A tree node recording one Add, Delete or Update of a StorableNode, with child deltas for changes
 * beneath it. IsOrderRequired marks when the children's order must be preserved.
 */
using System.Collections.Generic;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Linq;

namespace Sytazo.Storage
{
    internal class StorableNodeDelta
    {
        public DeltaAction DeltaAction { get; }
        public StorableNode StorableNode { get; set; }
        public bool IsOrderRequired { get; set; }
        public IList<StorableNodeDelta> Children { get; private set; } = new List<StorableNodeDelta>();

        public StorableNodeDelta(DeltaAction deltaAction)
        {
            DeltaAction = deltaAction;
        }

        public void AddChild(StorableNodeDelta node)
        {
            // Recreates the list if it is null before adding.
            if (Children == null)
            {
                Children = new List<StorableNodeDelta>();
            }
            Children.Add(node);
        }

        public void AddChild(IList<StorableNodeDelta> children)
        {
            // Null or empty input adds nothing.
            if (children == null || children.Count == 0)
            {
                return;
            }

            foreach (var child in children)
            {
                AddChild(child);
            }
        }
    }
}
