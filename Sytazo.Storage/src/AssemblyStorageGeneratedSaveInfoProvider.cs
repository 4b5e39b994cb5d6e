/*
 * Registers a fixed set of save-info types with a SaveInfoManager, each under the name that
 * identifies it in stored data, so the manager can build an empty instance when it meets that
 * name. AddStorageAssemblySaveInfo chains calls to the private Register extension. Register wraps
 * the type's parameterless constructor in a factory delegate and returns the same manager, so the
 * next call can follow.
 */
using Sytazo.Storage.Encryption;
using System;

namespace Sytazo.Storage
{
    internal static class AssemblyStorageGeneratedSaveInfoProvider
    {
        #region Public Methods

        public static void AddStorageAssemblySaveInfo(SaveInfoManager saveInfoManager)
        {
            saveInfoManager
                .Register<AdvancedSaveInfos.AdvancedSaveInfoMetadata>("SaveInfoMetadata")
                .Register<MetadataFileSaveInfo>("SaveInfoMetadataFile")
                .Register<MetadataSaveInfo>("MetadataContract")
                .Register<CompoundDocumentSaveInfo>("Document")
                .Register<ReferenceSaveInfo>("Reference")
                .Register<RelationshipSaveInfo>("Relationship")
                .Register<AesFileContentParserSaveInfo>("AesFileContentParser")
                .Register<Base64FileContentParserSaveInfo>("Base64Parser")
                .Register<FileContentParserSaveInfo>("ContentParser")
                .Register<AdvancedSaveInfos.ItemSaveInfo>("StorableTypeItem")
                .Register<Standard.AdjustSaveInfo>("Adjust")
                .Register<StandardTypeClone.CloneItemSaveInfo>("TypeCloneItem");
        }

        #endregion Public Methods

        #region Private Methods

        private static SaveInfoManager Register<TSaveInfo>(this SaveInfoManager saveInfoManager, string attributeName) where TSaveInfo : SaveInfo, new()
        {
            // The delegate builds a new instance each time it is called, not once at registration,
            // so no instance is shared between reads.
            saveInfoManager.RegisterSaveInfoCreator(attributeName, new Func<SaveInfo>(() => new TSaveInfo()));

            return saveInfoManager;
        }
        #endregion Private Methods
    }
}
