/*
 * Collects operations until Commit wraps them into a single TransactionOperation, inserts it into
 * the provider and then disposes the transaction; Rollback only disposes. Disposal runs the
 * supplied callback at most once and clears the collected operations.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sytazo.Documents
{
    internal class UndoRedoTransaction : IUndoRedoTransaction, IDisposable
    {
        private readonly IUndoRedoProvider _provider;
        private readonly IList<IOperation> _operations;
        private readonly Action _disposeAction;
        private bool _disposed;

        public UndoRedoTransaction(IUndoRedoProvider provider, Action disposeAction)
        {
            _provider = provider;
            _operations = new List<IOperation>();
            _disposeAction = disposeAction;
        }

        public void Insert(IOperation operation)
        {
            _operations.Add(operation);
        }

        public void Commit()
        {
            if (!_operations.Any())
            {
                return;
            }

            // ToList makes a copy, so the Clear in Dispose does not empty the list held by the
            // committed operation.
            _provider.Insert(new TransactionOperation(_operations.ToList()));
            Dispose();
        }

        public void Rollback()
        {
            Dispose();
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            _disposeAction();
            _operations.Clear();
        }
    }
}
