/*
 * Typed base for converters: Convert forwards to the subclass's DoConvert, and setters inject the
 * converter manager, reference manager and logger. TryGetConverter hands all three on to the
 * converter it finds, so nested conversions share them.
 */
using System.Collections.Generic;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Storage
{
    public abstract class SaveInfoConverterBase<T> : ISaveInfoConverter where T : SaveInfo
    {
        private IReferenceManager _referenceManager;
        private SaveInfoConverterManager _saveInfoConverterManager;
        protected IStorageLogger Logger;

        protected abstract T DoConvert(StorableNode node);

        public SaveInfo Convert(StorableNode node)
        {
            return DoConvert(node);
        }

        [CanBeNull]
        public virtual List<SaveInfo> ConvertToSaveInfos(StorableNode node)
        {
            return null;
        }

        public void SetSaveInfoManager(SaveInfoConverterManager saveInfoConverterManager)
        {
            _saveInfoConverterManager = saveInfoConverterManager;
        }

        public void SetLogger(IStorageLogger logger)
        {
            Logger = logger;
        }

        public void SetReferenceManager(IReferenceManager referenceManager)
        {
            _referenceManager = referenceManager;
        }

        protected string GetReference(string id)
        {
            // Without a reference manager, and for unknown ids, the result is an empty string
            // rather than null.
            if (_referenceManager == null)
            {
                return string.Empty;
            }

            if (_referenceManager.TryGet(id, out var path))
            {
                return path;
            }

            return string.Empty;
        }

        protected bool TryGetConverter(string name, out ISaveInfoConverter converter)
        {
            // Requires SetSaveInfoManager to have been called first. The manager returns one
            // shared instance per name, so these setters overwrite that instance's dependencies on
            // every lookup.
            if (_saveInfoConverterManager.TryGetConverter(name, out converter))
            {
                converter.SetSaveInfoManager(_saveInfoConverterManager);
                converter.SetReferenceManager(_referenceManager);
                converter.SetLogger(Logger);
                return true;
            }

            return false;
        }
    }
}
