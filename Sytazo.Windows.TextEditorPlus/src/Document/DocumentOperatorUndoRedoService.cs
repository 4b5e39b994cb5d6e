/*
 * Records each text edit and style change on a DocumentManager that does not come from undo or
 * redo as an undoable operation, and replays those operations on request. The service listens to
 * the manager's four change events. Each Changing handler snapshots the property index lists, the
 * current properties and, for styles, the document layout settings into fresh info objects. The
 * matching Changed handler completes them with the after state and passes a TextChangeOperation or
 * StyleChangeOperation to InsertOperation. Undo applies an operation's before state and Redo its
 * after state; both raise the same events flagged IsFromUndoRedo, which the service ignores so
 * replaying never records new operations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sytazo.Documents;

namespace Sytazo.Windows.TextEditorPlus.Document
{
    public class DocumentOperatorUndoRedoService
    {
        private readonly DocumentManager _documentManager;
        /// <summary>
        /// Snapshot objects filled between a Changing event and its Changed event. Each Changing
        /// handler that runs past its undo/redo check allocates new ones, so operations already
        /// recorded keep the instances they were given instead of seeing later snapshots.
        /// </summary>
        private RunPropertyInfo _runPropertyInfo;
        private ParagraphPropertyInfo _paragraphPropertyInfo;
        /// <summary>
        /// Only style changes create and fill this; text operations carry no document-level
        /// settings.
        /// </summary>
        private DocumentPropertyInfo _documentPropertyInfo;

        /// <summary>
        /// Each Changed handler writes into the info objects its Changing handler created, so the
        /// manager has to raise Changing before Changed for every edit recorded here.
        /// </summary>
        public DocumentOperatorUndoRedoService(DocumentManager documentManager)
        {
            _documentManager = documentManager;

            _documentManager.StyleChanging += DocumentManger_OnStyleChanging;
            _documentManager.StyleChanged += DocumentManger_OnStyleChanged;

            _documentManager.DocumentChanging += DocumentManger_OnDocumentChanging;
            _documentManager.DocumentChanged += DocumentManager_OnDocumentChanged;
        }

        private void DocumentManger_OnDocumentChanging(object sender, CharChangeEventArgs e)
        {
            // Skipped when Undo or Redo is replaying an operation; recording it would push the
            // replayed change as a new operation.
            if (e.IsFromUndoRedo)
            {
                return;
            }

            // New objects each time, so the operation recorded for the previous edit, which holds
            // the old ones, is left as it was.
            _runPropertyInfo = new RunPropertyInfo();
            _paragraphPropertyInfo = new ParagraphPropertyInfo();

            _runPropertyInfo.PreCurrentRunProperty = _documentManager.PropertyManager.CurrentRunProperty.Clone();
            // Copied into a new list, so later edits to the property manager's list do not alter
            // the before snapshot.
            _runPropertyInfo.PreIndexes = new List<int>(_documentManager.PropertyManager.RunProperties);

            _paragraphPropertyInfo.PreIndexes = new List<int>(_documentManager.PropertyManager.ParagraphProperties);
            _paragraphPropertyInfo.PreCurrentParagraphProperty = _documentManager.PropertyManager.CurrentParagraphProperty.Clone();
        }

        private void DocumentManager_OnDocumentChanged(object sender, CharChangeEventArgs e)
        {
            if (e.IsFromUndoRedo)
            {
                return;
            }

            // Fills the objects created by DocumentManger_OnDocumentChanging for this same edit;
            // the values are read after the manager has applied the change.
            _runPropertyInfo.AfterCurrentRunProperty = _documentManager.PropertyManager.CurrentRunProperty.Clone();
            _runPropertyInfo.AfterIndexes = new List<int>(_documentManager.PropertyManager.RunProperties);

            _paragraphPropertyInfo.AfterIndexes = new List<int>(_documentManager.PropertyManager.ParagraphProperties);
            _paragraphPropertyInfo.AfterCurrentParagraphProperty = _documentManager.PropertyManager.CurrentParagraphProperty.Clone();

            // Removed and inserted chars are cloned into new lists, so the operation holds its own
            // lists of clones rather than the event's lists.
            var changedArgs = new CharChangeEventArgs(e.Offset,
                    e.RemovedChars.Select(temp => (ICharObject)temp.Clone()).ToList(),
                    e.InsertedChars.Select(temp => (ICharObject)temp.Clone()).ToList());
            // A text operation gets no document property info; only run and paragraph state is
            // restored for it.
            var operation = new TextChangeOperation(changedArgs, _runPropertyInfo, _paragraphPropertyInfo, _documentManager);
            _documentManager.InsertOperation(operation);
        }

        private void DocumentManger_OnStyleChanging(object sender, StyleChangeEventArgs e)
        {
            if (e.IsFromUndoRedo)
            {
                return;
            }

            // Same snapshot as for text changes, plus the arranging type and text vertical
            // alignment, which a style change may alter.
            _runPropertyInfo = new RunPropertyInfo();
            _paragraphPropertyInfo = new ParagraphPropertyInfo();
            _documentPropertyInfo = new DocumentPropertyInfo();

            _runPropertyInfo.PreCurrentRunProperty = _documentManager.PropertyManager.CurrentRunProperty.Clone();
            _runPropertyInfo.PreIndexes = new List<int>(_documentManager.PropertyManager.RunProperties);

            _paragraphPropertyInfo.PreIndexes = new List<int>(_documentManager.PropertyManager.ParagraphProperties);
            _paragraphPropertyInfo.PreCurrentParagraphProperty = _documentManager.PropertyManager.CurrentParagraphProperty.Clone();

            _documentPropertyInfo.PreArrangingType = _documentManager.ArrangingType;
            _documentPropertyInfo.PreTextVerticalAlignment = _documentManager.TextVerticalAlignment;
        }

        private void DocumentManger_OnStyleChanged(object sender, StyleChangeEventArgs e)
        {
            if (e.IsFromUndoRedo)
            {
                return;
            }

            _runPropertyInfo.AfterCurrentRunProperty = _documentManager.PropertyManager.CurrentRunProperty.Clone();
            _runPropertyInfo.AfterIndexes = new List<int>(_documentManager.PropertyManager.RunProperties);

            _paragraphPropertyInfo.AfterIndexes = new List<int>(_documentManager.PropertyManager.ParagraphProperties);
            _paragraphPropertyInfo.AfterCurrentParagraphProperty = _documentManager.PropertyManager.CurrentParagraphProperty.Clone();

            _documentPropertyInfo.AfterArrangingType = _documentManager.ArrangingType;
            _documentPropertyInfo.AfterTextVerticalAlignment = _documentManager.TextVerticalAlignment;

            // The operation keeps the original event args for their segment and property, and also
            // receives e.ChangedProperty as a separate argument.
            var operation = new StyleChangeOperation(_runPropertyInfo, _paragraphPropertyInfo, _documentPropertyInfo, e, _documentManager, e.ChangedProperty);
            _documentManager.InsertOperation(operation);
        }
    }

    /// <summary>
    /// Before and after document layout settings for one style operation; a property never set
    /// holds its enum's default value.
    /// </summary>
    public class DocumentPropertyInfo
    {
        private VerticalAlignment _preTextVerticalAlignment;
        private VerticalAlignment _afterTextVerticalAlignment;
        private ArrangingType _preArrangingType;
        private ArrangingType _afterArrangingType;

        public VerticalAlignment PreTextVerticalAlignment
        {
            get => _preTextVerticalAlignment;
            set => _preTextVerticalAlignment = value;
        }

        public VerticalAlignment AfterTextVerticalAlignment
        {
            get => _afterTextVerticalAlignment;
            set => _afterTextVerticalAlignment = value;
        }

        public ArrangingType PreArrangingType
        {
            get => _preArrangingType;
            set => _preArrangingType = value;
        }

        public ArrangingType AfterArrangingType
        {
            get => _afterArrangingType;
            set => _afterArrangingType = value;
        }
    }

    /// <summary>
    /// Before and after paragraph property index lists, one entry per paragraph as
    /// TextChangeOperation's count check requires, together with the current paragraph property.
    /// </summary>
    public class ParagraphPropertyInfo
    {
        private ParagraphProperty _preParagraphProperty;
        /// <summary>
        /// The service always assigns copies, so these lists are never the property manager's own
        /// lists.
        /// </summary>
        public List<int> PreIndexes;
        private ParagraphProperty _afterParagraphProperty;
        public List<int> AfterIndexes;

        public ParagraphProperty PreCurrentParagraphProperty
        {
            get => _preParagraphProperty;
            set => _preParagraphProperty = value;
        }

        public ParagraphProperty AfterCurrentParagraphProperty
        {
            get => _afterParagraphProperty;
            set => _afterParagraphProperty = value;
        }
    }

    /// <summary>
    /// Before and after run property index lists, one entry per char as TextChangeOperation's count
    /// check requires, together with the current run property.
    /// </summary>
    public class RunPropertyInfo
    {
        private RunProperty _preCurrentRunProperty;
        public List<int> PreIndexes;
        private RunProperty _afterCurrentRunProperty;
        public List<int> AfterIndexes;

        public RunProperty PreCurrentRunProperty
        {
            get => _preCurrentRunProperty;
            set => _preCurrentRunProperty = value;
        }

        public RunProperty AfterCurrentRunProperty
        {
            get => _afterCurrentRunProperty;
            set => _afterCurrentRunProperty = value;
        }
    }

    /// <summary>
    /// Undoable style change holding before and after snapshots; Undo applies the before values and
    /// Redo the after values through one shared DoOperation.
    /// </summary>
    public class StyleChangeOperation : IOperation
    {
        private readonly RunPropertyInfo _runPropertyInfo;
        private readonly ParagraphPropertyInfo _paragraphPropertyInfo;
        private readonly DocumentPropertyInfo _documentPropertyInfo;
        private readonly StyleChangeEventArgs _styleChangeEventArgs;
        private readonly DocumentManager _documentManager;
        private readonly PropertyType _changedProperty;

        private RunPropertyInfo RunPropertyInfo => _runPropertyInfo;
        private ParagraphPropertyInfo ParagraphPropertyInfo => _paragraphPropertyInfo;
        private DocumentPropertyInfo DocumentPropertyInfo => _documentPropertyInfo;
        private StyleChangeEventArgs StyleChangeEventArgs => _styleChangeEventArgs;
        private DocumentManager DocumentManager => _documentManager;
        private PropertyType ChangedProperty => _changedProperty;

        public StyleChangeOperation(RunPropertyInfo runPropertyInfo, ParagraphPropertyInfo paragraphPropertyInfo,
            DocumentPropertyInfo documentPropertyInfo, StyleChangeEventArgs styleChangeEventArgs,
            DocumentManager documentManager, PropertyType propertyType)
        {
            _runPropertyInfo = runPropertyInfo;
            _paragraphPropertyInfo = paragraphPropertyInfo;
            _documentPropertyInfo = documentPropertyInfo;
            _styleChangeEventArgs = styleChangeEventArgs;
            _documentManager = documentManager;
            _changedProperty = propertyType;
        }

        public void Undo()
        {
            DoOperation(RunPropertyInfo.PreIndexes,
                ParagraphPropertyInfo.PreIndexes,
                RunPropertyInfo.PreCurrentRunProperty,
                ParagraphPropertyInfo.PreCurrentParagraphProperty,
                DocumentPropertyInfo.PreTextVerticalAlignment,
                DocumentPropertyInfo.PreArrangingType);
        }

        public void Redo()
        {
            DoOperation(RunPropertyInfo.AfterIndexes,
                ParagraphPropertyInfo.AfterIndexes,
                RunPropertyInfo.AfterCurrentRunProperty,
                ParagraphPropertyInfo.AfterCurrentParagraphProperty,
                DocumentPropertyInfo.AfterTextVerticalAlignment,
                DocumentPropertyInfo.AfterArrangingType);
        }

        /// <summary>
        /// Restores a whole snapshot rather than reversing a single change: it replaces both index
        /// lists, sets the current run and paragraph properties, the arranging type and the
        /// vertical alignment, and then restyles every extensional char.
        /// </summary>
        private void DoOperation(List<int> runProperties, List<int> paragraphProperties,
            RunProperty currentRunProperty, ParagraphProperty currentParagraphProperty,
            VerticalAlignment textVerticalAlignment, ArrangingType arrangingType)
        {
            // The new args reuse the recorded segment and property but are flagged IsFromUndoRedo,
            // so the undo service ignores the events raised below.
            var tmp = new StyleChangeEventArgs(StyleChangeEventArgs.ChangedSegment, StyleChangeEventArgs.ChangedProperty)
            {
                IsFromUndoRedo = true
            };

            DocumentManager.OnStyleChanging(tmp);

            // Copies are handed over so the stored snapshot is not changed by later edits and can
            // be applied again on the next undo or redo.
            DocumentManager.PropertyManager.RunProperties = new List<int>(runProperties);
            DocumentManager.PropertyManager.ParagraphProperties = new List<int>(paragraphProperties);

            DocumentManager.PropertyManager.SetCurrentProperty(currentRunProperty);
            DocumentManager.PropertyManager.SetCurrentProperty(currentParagraphProperty);
            // Set before the loop because the loop passes DocumentManager.ArrangingType to each
            // char, so it must already hold the restored value.
            DocumentManager.ArrangingType = arrangingType;
            DocumentManager.TextVerticalAlignment = textVerticalAlignment;

            // Walks every offset from 0 to CharCount - 1 and skips chars that are not
            // ExtensionalChar. Each extensional char gets the run property now at its offset,
            // along with the recorded ChangedProperty.
            for (var i = 0; i < DocumentManager.CharsManager.CharCount; ++i)
            {
                var docChar = DocumentManager.CharsManager.GetCharAt(i) as Extensions.ExtensionalChar;
                if (docChar != null)
                {
                    Extensions.TextEditorExtManager.StyleAdapter(docChar,
                        new Extensions.PropertyChangedArgs(ChangedProperty, null,
                            DocumentManager.PropertyManager.GetRunProperty((DocumentOffset)i)), DocumentManager.ArrangingType);
                }
            }

            // Raised with the same args object as OnStyleChanging, so listeners see a matched
            // pair.
            DocumentManager.OnStyleChanged(tmp);
        }
    }

    /// <summary>
    /// Undoable text edit: stores the offset, the cloned removed and inserted chars, and the run
    /// and paragraph snapshots taken around the edit.
    /// </summary>
    public class TextChangeOperation : IOperation
    {
        private readonly CharChangeEventArgs _charChangeEventArgs;
        private readonly DocumentManager _documentManager;
        private readonly RunPropertyInfo _runPropertyInfo;
        private readonly ParagraphPropertyInfo _paragraphPropertyInfo;

        public TextChangeOperation(CharChangeEventArgs charChangeEventArgs, RunPropertyInfo runPropertyInfo,
            ParagraphPropertyInfo paragraphPropertyInfo, DocumentManager documentManager)
        {
            _charChangeEventArgs = charChangeEventArgs;
            _runPropertyInfo = runPropertyInfo;
            _paragraphPropertyInfo = paragraphPropertyInfo;
            _documentManager = documentManager;
        }

        /// <summary>
        /// Replaces the span the edit inserted with the chars it removed. Example: with Offset 5,
        /// RemovedChars holding one char and InsertLength 2, the chars at offsets 5 and 6 are
        /// replaced by that one char.
        /// </summary>
        public void Undo()
        {
            DoOperation(new SimpleSegment(_charChangeEventArgs.Offset, _charChangeEventArgs.InsertLength),
                _charChangeEventArgs.RemovedChars.ToList(),
                _paragraphPropertyInfo.PreIndexes,
                _runPropertyInfo.PreIndexes,
                _paragraphPropertyInfo.PreCurrentParagraphProperty,
                _runPropertyInfo.PreCurrentRunProperty);
        }

        /// <summary>
        /// Replaces the span of the removed text with the inserted chars. In the same example,
        /// RemoveLength 1 means the single char at offset 5 is replaced by the two inserted chars
        /// again.
        /// </summary>
        public void Redo()
        {
            DoOperation(new SimpleSegment(_charChangeEventArgs.Offset, _charChangeEventArgs.RemoveLength),
                _charChangeEventArgs.InsertedChars,
                _paragraphPropertyInfo.AfterIndexes,
                _runPropertyInfo.AfterIndexes,
                _paragraphPropertyInfo.AfterCurrentParagraphProperty,
                _runPropertyInfo.AfterCurrentRunProperty);
        }

        private void DoOperation(ISegment segment, IReadOnlyList<ICharObject> chars,
            IReadOnlyCollection<int> newParagraphPropIndexes
            , IReadOnlyCollection<int> newRunPropIndexes
            , ParagraphProperty currentParagraphProperty
            , RunProperty currentRunProperty)
        {
            // The removed list for these args is read from the document before Replace runs, so
            // listeners see the chars that are about to go.
            var tmp = new CharChangeEventArgs(segment.StartOffset, _documentManager.CharsManager.GetChars(segment.StartOffset, segment.Length), chars)
            {
                IsFromUndoRedo = true,
            };

            _documentManager.OnDocumentChanging(tmp);
            // The replace runs before the checks below, which compare the snapshots against the
            // document as it is afterwards.
            _documentManager.CharsManager.Replace(segment, chars);

            // Run property indexes hold one entry per char, so CharCount after the replace must
            // equal the snapshot's count. If it does not, InvalidOperationException is thrown
            // while the chars are already replaced and OnDocumentChanged is not raised.
            if (_documentManager.CharsManager.CharCount != newRunPropIndexes.Count)
            {
                throw new InvalidOperationException("the count of newRunPropIndexes must equal to the length of new Text");
            }

            // Paragraph property indexes hold one entry per paragraph in ParagraphTree.
            if (_documentManager.CharsManager.ParagraphTree.ParagraphCount != newParagraphPropIndexes.Count)
            {
                throw new InvalidOperationException("the count of newLinePropIndexes must equal to the count of new Text's lines");
            }

            _documentManager.PropertyManager.ParagraphProperties = new List<int>(newParagraphPropIndexes);
            _documentManager.PropertyManager.RunProperties = new List<int>(newRunPropIndexes);

            _documentManager.PropertyManager.SetCurrentProperty(currentRunProperty);
            _documentManager.PropertyManager.SetCurrentProperty(currentParagraphProperty);

            // Unlike a style operation, which passes its recorded property, a text operation
            // reapplies PropertyType.All to every extensional char, using the run property at that
            // char's offset.
            for (var i = 0; i < _documentManager.CharsManager.CharCount; ++i)
            {
                var docChar = _documentManager.CharsManager.GetCharAt(i) as Extensions.ExtensionalChar;
                if (docChar != null)
                {
                    Extensions.TextEditorExtManager.StyleAdapter(docChar,
                        new Extensions.PropertyChangedArgs(PropertyType.All, null,
                            _documentManager.PropertyManager.GetRunProperty((DocumentOffset)i)), _documentManager.ArrangingType);
                }
            }
            // Reached only when both count checks passed.
            _documentManager.OnDocumentChanged(tmp);
        }
    }
}
