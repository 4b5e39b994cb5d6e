/*
 * Moves a compound document from one storage medium to another. The input adapter loads it from
 * the source target, the optional DocumentConverter transforms it, and the output adapter saves
 * the result to the destination target.
 */
using System;

namespace Sytazo.Storage.Document
{
    public class StorageMediaConverter<TInTarget, TOutTarget>
    {
        private readonly ICompoundDocumentAdapter<TInTarget> _inputDocumentAdapter;

        private readonly ICompoundDocumentAdapter<TOutTarget> _outputDocumentAdapter;

        /// <summary>
        /// May be left null; the loaded document is then saved unchanged.
        /// </summary>
        public ICompoundDocumentConverter DocumentConverter { get; set; }

        public StorageMediaConverter(ICompoundDocumentAdapter<TInTarget> inputDocumentAdapter, ICompoundDocumentAdapter<TOutTarget> outputDocumentAdapter)
        {
            _inputDocumentAdapter = inputDocumentAdapter ?? throw new ArgumentNullException(nameof(inputDocumentAdapter));
            _outputDocumentAdapter = outputDocumentAdapter ?? throw new ArgumentNullException(nameof(outputDocumentAdapter));
        }

        /// <summary>
        /// Returns false only when loading fails. Failures during conversion or saving are not
        /// caught here and reach the caller.
        /// </summary>
        public bool Convert(TInTarget inTarget, TOutTarget outTarget)
        {
            if (!_inputDocumentAdapter.TryLoad(inTarget, out var sourceDocument))
            {
                return false;
            }

            // 有转换器，则转换
            if (DocumentConverter != null)
            {
                var convertedDocument = DocumentConverter.Convert(sourceDocument);
                _outputDocumentAdapter.Save(convertedDocument, outTarget);
            }
            else
            {
                _outputDocumentAdapter.Save(sourceDocument, outTarget);
            }

            return true;
        }
    }
}
