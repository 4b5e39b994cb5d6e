/*
 * Adds the offending node and optional save info metadata to its base exception. Each constructor
 * forwards the type, the type name or both to the base and stores the node.
 */
using System;
using Sytazo.Storage.AdvancedSaveInfos;
using Sytazo.Storage.Exception_;

namespace Sytazo.Storage
{
    public class UnknownStorageNodeException : UnknowStorageNodeException
    {
        public UnknownStorageNodeException(Type type, StorableNode node) : base(type)
        {
            Node = node;
        }

        public UnknownStorageNodeException(Type type, string typeName, StorableNode node) : base(type, typeName)
        {
            Node = node;
        }

        public UnknownStorageNodeException(string typeName, StorableNode node) : base(typeName)
        {
            Node = node;
        }


        public StorableNode Node { get; }
        
        /// <summary>
        /// Settable after construction, unlike Node, and null until something assigns it.
        /// </summary>
        public AdvancedSaveInfoMetadata SaveInfoMetadata { get; set; }
    }
}
