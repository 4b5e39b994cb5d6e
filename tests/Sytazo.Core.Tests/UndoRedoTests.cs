/*
 * Exercises UndoRedoProvider with operations that only append "undo name" or "redo name" to one
 * shared list, so each test can compare the exact replay order against that list. The tests cover
 * multi-step undo and redo with the events they raise, a size limit, the enable-changed
 * notification, inserts made during replay, committed, rolled-back and nested transactions, and
 * CombinationOperation used alone. xUnit builds a new class instance for each test, so _log starts
 * empty in every test.
 */
using System.Collections.Generic;
using Sytazo.Documents;
using Sytazo.Documents._Operations;
using Xunit;

namespace Sytazo.Core.Tests
{
    public class UndoRedoTests
    {
        /// <summary>
        /// Every operation a test creates writes here, so the list order is the order in which the
        /// provider replayed them.
        /// </summary>
        private readonly List<string> _log = new List<string>();

        /// <summary>
        /// Each new operation logs into this test's list; its name is what both the log entries and
        /// the event texts carry.
        /// </summary>
        private IOperation Op(string name) => new LoggedOperation(name, _log);

        [Fact]
        public void UndoAndRedoReplayInOrderAndRestoreTheState()
        {
            var provider = new UndoRedoProvider();
            var events = new List<string>();
            // Both handlers cast e.Operation back to LoggedOperation, so the events must carry the
            // very operation instances that were inserted.
            provider.UndoExecuted += (s, e) => events.Add("undone " + ((LoggedOperation)e.Operation).Name);
            provider.RedoExecuting += (s, e) => events.Add("redoing " + ((LoggedOperation)e.Operation).Name);
            // The snapshots are compared by equality later: undoing both operations must give back
            // the empty snapshot, and one redo the snapshot taken after a.
            var empty = provider.CurrentState;
            provider.Insert(Op("a"));
            var afterA = provider.CurrentState;
            provider.Insert(Op("b"));

            // Undo(2) takes two steps, newest first, which is why b is undone before a.
            provider.Undo(2);
            Assert.Equal(new[] { "undo b", "undo a" }, _log);
            Assert.Equal(empty, provider.CurrentState);
            Assert.False(provider.CanUndo);

            provider.Redo();
            // Redo replays the most recently undone operation, a, which becomes the third log
            // entry.
            Assert.Equal("redo a", _log[2]);
            Assert.Equal(afterA, provider.CurrentState);
            // The undo event fired once per undone operation and the redo event once before a was
            // replayed.
            Assert.Equal(new[] { "undone b", "undone a", "redoing a" }, events);

            // A new operation drops what could still be redone.
            provider.Insert(Op("c"));
            Assert.False(provider.CanRedo);
        }

        [Fact]
        public void StacksKeepOnlyTheNewestOperationsPastTheLimit()
        {
            // With a limit of 2, inserting five operations keeps only 4 and 5; Undo(5) asks for
            // more steps than exist and stops after two without failing.
            var provider = new UndoRedoProvider(2);
            foreach (var name in new[] { "1", "2", "3", "4", "5" })
            {
                provider.Insert(Op(name));
            }

            provider.Undo(5);

            Assert.Equal(new[] { "undo 5", "undo 4" }, _log);
        }

        [Fact]
        public void EnableChangedIsRaisedOnlyWhenCanUndoOrCanRedoChanges()
        {
            var provider = new UndoRedoProvider();
            var count = 0;
            provider.UndoRedoEnableChanged += (s, e) => count++;

            provider.Insert(Op("a"));
            provider.Insert(Op("b"));
            provider.Undo();
            provider.Undo();
            // This third Undo finds nothing left to undo, so it changes neither flag, and the
            // total of 3 depends on it raising nothing.
            provider.Undo();

            // a: CanUndo on; first undo: CanRedo on; second undo: CanUndo off.
            Assert.Equal(3, count);
        }

        [Fact]
        public void OperationsInsertedWhileReplayingAreNotRecorded()
        {
            var provider = new UndoRedoProvider();
            // One action of this operation inserts into the same provider; the test expects an
            // insert made during replay to go unrecorded, so after the undo nothing is undoable
            // and only the original can be redone.
            provider.Insert(new ActionOperation(() => provider.Insert(Op("echo")), () => { }));

            provider.Undo();

            Assert.False(provider.CanUndo);
            Assert.True(provider.CanRedo);
        }

        [Fact]
        public void CommittedTransactionIsOneStepUndoneInReverse()
        {
            var provider = new UndoRedoProvider();
            // The using block disposes the transaction after Commit, and the later asserts show
            // disposing does not cancel the commit.
            using (var transaction = provider.BeginTransaction())
            {
                transaction.Insert(Op("a"));
                // Inserting into the provider while the transaction is open goes into it too.
                provider.Insert(Op("b"));
                Assert.False(provider.CanUndo);
                transaction.Commit();
            }

            // A single Undo reverses both a and b, newest first, and leaves nothing else on the
            // stack.
            provider.Undo();
            Assert.Equal(new[] { "undo b", "undo a" }, _log);
            Assert.False(provider.CanUndo);

            provider.Redo();
            // Redo replays the transaction's operations in the order they were inserted.
            Assert.Equal(new[] { "undo b", "undo a", "redo a", "redo b" }, _log);
        }

        [Fact]
        public void RolledBackTransactionLeavesNothingToUndo()
        {
            var provider = new UndoRedoProvider();
            // Opened without using so that Commit can be called after Rollback; that late Commit
            // must add nothing.
            var transaction = provider.BeginTransaction();
            provider.Insert(Op("a"));
            transaction.Rollback();
            transaction.Commit();

            Assert.False(provider.CanUndo);
            // After the rollback, inserts reach the stack again.
            provider.Insert(Op("b"));
            Assert.True(provider.CanUndo);
        }

        [Fact]
        public void InnerTransactionCommitsIntoTheOuterOne()
        {
            var provider = new UndoRedoProvider();
            var outer = provider.BeginTransaction();
            provider.Insert(Op("a"));
            // An inner transaction opened while another is open commits into the outer one rather
            // than onto the stack, so CanUndo stays false until the outer commits.
            var inner = provider.BeginTransaction();
            provider.Insert(Op("b"));
            inner.Commit();
            Assert.False(provider.CanUndo);
            outer.Commit();

            // One Undo reverses everything both transactions held, b before a.
            provider.Undo();
            Assert.Equal(new[] { "undo b", "undo a" }, _log);
            Assert.False(provider.CanUndo);
        }

        [Fact]
        public void CombinationRedoesInOrderAndUndoesInReverse()
        {
            // Used without a provider: Undo walks the parts from last to first, Redo from first to
            // last.
            var combination = new CombinationOperation(Op("a"), Op("b"), Op("c"));

            combination.Undo();
            combination.Redo();

            Assert.Equal(new[] { "undo c", "undo b", "undo a", "redo a", "redo b", "redo c" }, _log);
        }

        /// <summary>
        /// Changes no state; it only records each call in the list it was given.
        /// </summary>
        private class LoggedOperation : IOperation
        {
            private readonly List<string> _log;

            public LoggedOperation(string name, List<string> log)
            {
                Name = name;
                _log = log;
            }

            public string Name { get; }

            public void Undo() => _log.Add("undo " + Name);

            public void Redo() => _log.Add("redo " + Name);
        }
    }
}
