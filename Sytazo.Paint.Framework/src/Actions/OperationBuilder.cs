/*
 * Wraps an arbitrary change to a set of elements as one undoable operation. DoOperation snapshots
 * each element's save info through its first ElementActionExtension, runs the action, snapshots
 * again, and keys the before/after pair by element id. It then reselects the elements, builds a
 * ChangeElementsActionOperation from the pairs and inserts it into the undo/redo provider that
 * Board returns for the slide. On undo or redo the nested operation looks each element up by id on
 * the slide and writes back the before or after snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sytazo.ComponentModel;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework.Actions;
using Sytazo.Paint.Framework.Operations;
using Sytazo.Storage;
using Sytazo.Documents;

namespace Sytazo.Paint.Framework.Actions;
public static class OperationBuilder
{
    public static IOperation DoOperation([NotNull] Slide slide, [NotNull] IList<Element> elements, Action<Element>? action)
    {
        if (slide is null)
            throw new ArgumentNullException(nameof(slide));
        if (elements is null)
            throw new ArgumentNullException(nameof(elements));
        // Keyed by element id; Add throws on a duplicate id, so the list must not contain the same
        // element twice.
        Dictionary<string, (ElementSaveInfo @before, ElementSaveInfo @after)> deltaDictionary = new();

        foreach (var element in elements)
        {

            var save_before_info = new ElementSaveInfo();
            // An element with no ElementActionExtension skips GetSaveInfo and keeps the freshly
            // constructed ElementSaveInfo in both snapshots.
            element.Extensions.OfType<ElementActionExtension>().FirstOrDefault()?.GetSaveInfo(ref save_before_info);
            // With a null action an entry is still recorded, its two snapshots taken back to back.
            action?.Invoke(element);
            var save_after_info = new ElementSaveInfo();
            element.Extensions.OfType<ElementActionExtension>().FirstOrDefault()?.GetSaveInfo(ref save_after_info);
            deltaDictionary.Add(element.Id, (save_before_info, save_after_info));
        }

        slide.Reselect(elements);


        var operation = new ChangeElementsActionOperation(slide, deltaDictionary);
        var provider = Board.GetUndoRedoProvider(slide);
        // The action has already run by this point, so the operation is recorded as a finished
        // change, not performed by the insert.
        provider.Insert(operation);
        return operation;
    }
    class ChangeElementsActionOperation : ElementOperation
    {
        [NotNull]
        private readonly Slide _slide;

        private readonly bool _areAnyRefreshisSelected;

        private readonly Dictionary<string, (ElementSaveInfo @before, ElementSaveInfo @after)> _deltaDictionary;

        internal ChangeElementsActionOperation([NotNull] Slide slide, Dictionary<string, (ElementSaveInfo before, ElementSaveInfo after)> deltaDictionary)
            : base(slide)
        {
            _slide = slide;
            _deltaDictionary = deltaDictionary;
            // Computed once: true when any element's IsLocked differs between its snapshots, e.g.
            // one element going from unlocked to locked out of five makes it true.
            _areAnyRefreshisSelected = _deltaDictionary.Any(x => x.Value.before.IsLocked != x.Value.after.IsLocked);
        }



        protected override void OnRedo()
        {
            Update(tuple => tuple.after);
        }

        protected override void OnUndo()
        {
            Update(tuple => tuple.before);
        }

        /// <summary>
        /// Shared by undo and redo; the selector picks which half of each stored pair is written
        /// back.
        /// </summary>
        private void Update(Func<(ElementSaveInfo before, ElementSaveInfo after), ElementSaveInfo> getDataToApply)
        {
            var elements = new List<Element>();



            foreach (var (key, value) in _deltaDictionary.Select(pair => (pair.Key, pair.Value)))
            {


                // Elements are found by id when the snapshot is applied, not held from when it was
                // taken.
                var element = _slide.GetElementById(key);
                #region IfDebug

                if (DebuggingProperties.IsDebug && element is null)
                    throw new ArgumentNullException("指定的id没有在Slide找到元素")
                    {
                        Data =
                                {
                                    { "slide", _slide},
                                    { "id", key}
                                }
                    };

                #endregion


                elements.Add(element!);

                element?.Extensions.OfType<ElementActionExtension>().FirstOrDefault()?.SetSaveInfo(getDataToApply(value));

            }


            // Reselection is only considered when some element's lock state changed between the
            // snapshots.
            if (_areAnyRefreshisSelected)
            {
                elements.All(x => x.GetIsSelected()).Then(() => _slide.Reselect(elements));
            }
        }
    }
}
