/*
 * Pairs a DocumentStorageModel with an AggregateException so a caller can receive the model
 * together with any errors gathered alongside it. Both are plain settable properties, and the
 * one-argument constructor leaves the exception null, so a null AggregateException means no errors
 * were passed in.
 */
using System;
using Sytazo.Paint;

namespace Sytazo.Paint
{
    /// <summary>
    /// <see cref="DocumentStorageModel"/> 的多态形式。
    /// </summary>
    public class DocumentStorageModelPolymer
    {
        private DocumentStorageModel storageModel;
        private AggregateException exceptions;

        public DocumentStorageModelPolymer(DocumentStorageModel storageModel)
            : this(storageModel, null)
        {

        }

        public DocumentStorageModelPolymer(DocumentStorageModel storageModel,
                                           AggregateException exceptions)
        {
            Model = storageModel;
            AggregateException = exceptions;
        }

        public DocumentStorageModel Model
        {
            get => storageModel;
            set => storageModel = value;
        }

        public AggregateException AggregateException
        {
            get => exceptions;
            set => exceptions = value;
        }
    }
}
