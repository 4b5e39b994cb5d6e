/*
 * Decides which unknown child nodes of a SaveInfo are written back into its node, and reads
 * fallback metadata by parsing the metadata child with a supplied parser. AppendUnknownNode drives
 * the flow: for each unknown node it calls IsSupportFallback on the current node and on the
 * unknown node, and that in turn calls GetAdvancedSaveInfoMetadata.
 */
namespace Sytazo.Storage.AdvancedSaveInfos
{
    internal static class AdvancedSaveInfoHelper
    {
        public static void AppendUnknownNode(this StorableNode currentNode, SaveInfo saveInfo,
            ISaveInfoNodeParser parser, IReferenceManager referenceManager)
        {
            // A null or empty unknown list leaves the node unchanged.
            if (saveInfo.UnknownProperties == null || saveInfo.UnknownProperties.Count == 0) return;
            foreach (var unknownNode in saveInfo.UnknownProperties)
            {
                // 未知节点也是一种SaveInfo，当然也可能是高级SaveInfo
                // 储存未知节点的主要目的是允许用户修改少量内容储存后不会对大量未知节点造成影响
                // 因此这两个节点需要有一个为高级SaveInfo
                if (currentNode.IsSupportFallback(parser) || unknownNode.IsSupportFallback(parser))
                {
                    // The reference is recorded before the duplicate check, so an unknown node
                    // whose name is already taken still has its references recorded, though it is
                    // not added.
                    UnknownNodeReferenceHelper.RecordReference(referenceManager, unknownNode);
                    // An existing child wins over an unknown node of the same name, ignoring case;
                    // for example, a child "Title" blocks an unknown "title".
                    if (currentNode.Children.All(c =>
                            !string.Equals(c.Name, unknownNode.Name, StringComparison.OrdinalIgnoreCase)))
                    {
                        currentNode.AddChild(unknownNode);
                    }
                }
            }
        }

        public static bool IsSupportFallback(this StorableNode storableNode, ISaveInfoNodeParser parser)
        {
            return IsSupportFallback(storableNode, parser.ParseNode);
        }

        public static bool IsSupportFallback(this StorableNode storableNode, Func<StorableNode, SaveInfo> parser)
        {
            var metadata = storableNode.GetAdvancedSaveInfoMetadata(parser);
            return metadata?.SupportsFallback ?? false;
        }

        public static AdvancedSaveInfoMetadata? GetAdvancedSaveInfoMetadata(this StorableNode storableNode,
            ISaveInfoNodeParser parser)
        {
            return GetAdvancedSaveInfoMetadata(storableNode, parser.ParseNode);
        }

        public static AdvancedSaveInfoMetadata? GetAdvancedSaveInfoMetadata(this StorableNode storableNode, Func<StorableNode, SaveInfo> parser)
        {
            var metadataNode = storableNode.Children.FirstOrDefault(c =>
                string.Equals(c.Name, AdvancedSaveInfo.ContractName, StringComparison.OrdinalIgnoreCase));
            // A parse result that is not AdvancedSaveInfoMetadata becomes null through the cast,
            // so IsSupportFallback then returns false.
            return metadataNode == null ? null : parser(metadataNode) as AdvancedSaveInfoMetadata;
        }
    }
}
