/*
 * Resets, exports and loads the list of metadata SaveInfo entries.
 */
using System.Collections;
using Sytazo.Storage.Log;
using Sytazo.Storage.Standard;

namespace Sytazo.Storage;

internal interface IMetadataProvider
{
    void ResetMetadataManager();
    List<MetadataSaveInfo> GetMetadata();
    void LoadMetadata(IList<MetadataSaveInfo> metadata);
}
