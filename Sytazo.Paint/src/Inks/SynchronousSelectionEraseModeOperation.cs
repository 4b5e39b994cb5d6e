/*
 * Select-erase that hands deletion to a synchronization handler. Tapped or dragged inks are not
 * removed here. Their Ids go out through PointEraseEventHelper.OnOperationSynchronous together
 * with a callback. When that callback gets a string Id list, it removes the matching selected inks
 * on the slide's dispatcher and records one undo step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 支持同步的选择擦除模式
    /// </summary>
    public sealed class SynchronousSelectionEraseModeOperation : SelectionForBoardModeOperationBase
    {
        protected override void ClearSelection()
        {
        }

        protected override void TapSelect(Element element)
        {
            // A non-Ink tap raises nothing. Drags likewise keep only Ink elements and raise
            // nothing if none remain.
            if (!(element is Ink selectedInk))
            {
                return;
            }
            PointEraseEventHelper.OnOperationSynchronous(null, CreateSynchronousEventArgs(new List<Ink>() { selectedInk }));
        }

        protected override void DragSelect(ICollection<Element> elements)
        {
            List<Ink> selectedInks = elements.OfType<Ink>().ToList();
            if (!selectedInks.Any())
            {
                return;
            }
            PointEraseEventHelper.OnOperationSynchronous(null, CreateSynchronousEventArgs(selectedInks));
        }

        private SelectEraseOperationSynchronousEventArgs CreateSynchronousEventArgs(List<Ink> inks)
        {
            // The callback captures inks, so only inks from this selection can be removed, even if
            // the returned list names others.
            return new SelectEraseOperationSynchronousEventArgs
            {
                DeletedInkIdList = inks.Select((x) => x.Id).ToList(),
                LocalOperation = (obj) =>
                {
                    // 远端用户 在主线程响应
                    CurrentSlide.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // An argument that is not a List<string>, null included, makes the
                        // callback do nothing.
                        List<string> deleteElementIDList = obj as List<string>;
                        if (deleteElementIDList != null)
                        {
                            var realRemove = inks.Where((x) => deleteElementIDList.Contains(x.Id)).ToList();
                            if (realRemove.Any())
                            {
                                CurrentSlide.Remove(realRemove);
                                var removeOperation = new RemoveElementsOperation(CurrentSlide, realRemove);
                                CurrentSlide.GetUndoRedoProvider().Insert(removeOperation);
                            }
                        }
                    }));
                }
            };
        }
    }
}
