/*
 * Combines metadata handling and node conversion with a settable reference manager and logger.
 */
using Sytazo.Storage.Log;
using Sytazo.Storage.Standard;

namespace Sytazo.Storage;

internal interface ISaveInfoNodeParser:IMetadataProvider,IStorableNodeConverter
{
    void SetReferenceManager(IReferenceManager referenceManager);
    void SetLogger(IStorageLogger logger);
}
