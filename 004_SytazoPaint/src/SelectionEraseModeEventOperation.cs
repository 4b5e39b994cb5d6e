/*
 * Two selection-erase modes that report what to erase instead of removing elements themselves. The
 * first reports each tap, path drag or rectangle drag as a SelectionEraseEventArgs through
 * EraseEventHelper, and its selection hooks are empty. The second collects Ink elements from a tap
 * or drag and publishes their ids, together with a LocalOperation callback, through
 * PointEraseEventHelper. When that callback is called with a List<string> of ids, it removes the
 * matching inks on the slide's dispatcher and records an undo step.
 */
using Sytazo.Paint.Inks;
using Sytazo.Windows.Input;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint
{
    /// <summary>
    /// 用于选中擦的模式消息（通知上层绘制仿真）
    /// </summary>
    sealed class SelectionEraseModeEventOperation : SelectionForBoardModeOperationBase
    {

        protected override void Tapped(Point position, DeviceType deviceType)
        {
            // The base handling runs first, then the point-erase event carries the tap position
            // and device type.
            base.Tapped(position, deviceType);
            //抛出一个擦除事件
            EraseEventHelper.OnSelectionEraseInvoked(this, new SelectionEraseEventArgs(SelectionEraseEventArgs.SelectionEraseType.Point)
            {
                AttatchedSlide = CurrentSlide,
                TappedPosition = position,
                DeviceType = deviceType
            });
        }

        protected override void DragSelected(Geometry containedGeometry)
        {
            // Path drags carry the selection geometry; rectangle drags use the overload below.
            base.DragSelected(containedGeometry);
            //抛出一个擦除事件
            EraseEventHelper.OnSelectionEraseInvoked(this, new SelectionEraseEventArgs(SelectionEraseEventArgs.SelectionEraseType.Path)
            {
                AttatchedSlide = CurrentSlide,
                ContainedGeometry = containedGeometry
            });
        }

        protected override void DragSelected(Rect containedBounds)
        {
            base.DragSelected(containedBounds);
            //抛出一个擦除事件
            EraseEventHelper.OnSelectionEraseInvoked(this, new SelectionEraseEventArgs(SelectionEraseEventArgs.SelectionEraseType.Rect)
            {
                AttatchedSlide = CurrentSlide,
                ContainedBounds = containedBounds
            });
        }

        /// <summary>
        /// The selection hooks are left empty; this mode only reports erase events.
        /// </summary>
        protected override void ClearSelection() { }

        protected override void TapSelect(Element element) { }

        protected override void DragSelect(ICollection<Element> elements) { }

    }

    /// <summary>
    /// 同步选中擦的模式（同步执行本地删除操作）
    /// </summary>
    public sealed class SynchronousSelectionEraseModeOperation : SelectionForBoardModeOperationBase
    {
        protected override void ClearSelection() { }

        protected override void TapSelect(Element element)
        {
            // A tap on anything other than an Ink publishes nothing.
            var ink = element as Ink;

            if (ink == null)
            {
                return;
            }

            PointEraseEventHelper.OnOperationSynchronous(
                                null,
                                CreateSynchronousEventArgs(new List<Ink> { ink }));
        }

        protected override void DragSelect(ICollection<Element> elements)
        {
            var inks = elements.OfType<Ink>().ToList();

            // A drag with no inks in it publishes nothing.
            if (!inks.Any())
            {
                return;
            }

            PointEraseEventHelper.OnOperationSynchronous(
                                null,
                                CreateSynchronousEventArgs(inks));
        }
        
        /// <summary>
        /// 创建同步删除的事件参数
        /// </summary>
        /// <param name="inks"></param>
        /// <returns></returns>
        private SelectEraseOperationSynchronousEventArgs CreateSynchronousEventArgs(List<Ink> inks)
        {
            return new SelectEraseOperationSynchronousEventArgs
            {
                DeleteInkIDList = inks.Select(x=>x.Id).ToList(),    //当前需要删除的ID
                //执行的同步操作，根据传入的删除id找到对应的墨迹，进行删除。
                LocalOperation = obj =>
                {
                    // The removal is queued on the slide's dispatcher, so it runs on the thread
                    // that owns the slide after the callback returns.
                    CurrentSlide.Dispatcher.BeginInvoke(
                        new Action(() => 
                        {
                            // An argument that is not a List<string> is ignored.
                            var deleteElementIDList = obj as List<string>;
                            if (deleteElementIDList != null)
                            {
                                var removeElements = inks.Where(x => deleteElementIDList.Contains(x.Id)).ToList();
                                if (removeElements.Any())
                                {
                                    CurrentSlide.Remove(removeElements);
                                    // The undo step is recorded after the removal and covers only
                                    // the inks actually removed.
                                    Board.GetUndoRedoProvider(CurrentSlide).Insert(
                                        new Operations.RemoveElementsOperation(
                                            CurrentSlide, removeElements));
                                }
                            }
                        }
                    ));
                }
            };
        }
    }
}
