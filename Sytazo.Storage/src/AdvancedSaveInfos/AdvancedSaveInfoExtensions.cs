/*
 * Reads fallback metadata straight from an unparsed StorableNode: it finds the child named like
 * the metadata contract, ignoring case, then the field child with the exact property name. A
 * missing child at either step gives null.
 */
namespace Sytazo.Storage.AdvancedSaveInfos
{
    public static class AdvancedSaveInfoExtensions
    {
        public static string? GetMetadataNodeName(this StorableNode storableNode)
        {
            return storableNode.Children
                .FirstOrDefault(c => string.Equals(c.Name, AdvancedSaveInfo.ContractName, StringComparison.OrdinalIgnoreCase))
                ?.Children.FirstOrDefault(n => string.Equals(n.Name, nameof(AdvancedSaveInfoMetadata.NodeName), StringComparison.Ordinal))
                ?.Value.ToString();
        }

        /// <summary>
        /// Only a trimmed value equal to "true" in any case gives true, so " TRUE " counts; a
        /// missing metadata child or field gives false instead of throwing.
        /// </summary>
        public static bool GetIsSupportFallback(this StorableNode storableNode)
        {
            return string.Equals(storableNode.Children
                .FirstOrDefault(c => string.Equals(c.Name, AdvancedSaveInfo.ContractName, StringComparison.OrdinalIgnoreCase))
                ?.Children.FirstOrDefault(n => string.Equals(n.Name, nameof(AdvancedSaveInfoMetadata.SupportsFallback), StringComparison.Ordinal))
                ?.StringValue.Trim(), "true", StringComparison.OrdinalIgnoreCase);
        }
    }
}
