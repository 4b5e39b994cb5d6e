/*
 * Applies scroll targets on the dispatcher. Translate stores the offset and a completion source,
 * then requires TranslateCore at Background priority. TranslateCore animates the zoom animator to
 * the stored offset and completes every pending task.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Threading;
using TaskCompletionSource = System.Threading.Tasks.TaskCompletionSource<bool>;

namespace Sytazo.Paint.Features.Controls.Navigation.AttractiveSpotTranslator
{
    internal class BoardTranslator : IBoardTranslator
    {
        private readonly List<TaskCompletionSource> _translateTaskList = new List<TaskCompletionSource>();
        private readonly DispatcherRequiring _translator;
        private readonly BoardZoomAnimator _zoomAnimator;
        /// <summary>
        /// Only the latest target is kept. If several Translate calls happen before TranslateCore
        /// runs, that run moves to the last offset and completes all of their tasks.
        /// </summary>
        private Vector _offset;

        public BoardTranslator(Board board)
        {
            this._translator = new DispatcherRequiring(this.TranslateCore, DispatcherPriority.Background);
            this._zoomAnimator = BoardZoomAnimator.GetZoomAnimator(board);
        }

        public Task Translate(Vector offset)
        {
            var task = new TaskCompletionSource();
            this.TranslateTaskList.Add(task);
            this._offset = offset;
            this._translator.Require();
            return task.Task;
        }

        private List<TaskCompletionSource> TranslateTaskList => this._translateTaskList;

        /// <summary>
        /// 如果偏移量为空
        /// 则不进行偏移
        /// </summary>
        private void TranslateCore()
        {
            // The default vector means no move. The tasks are still completed, so awaiting callers
            // continue.
            if (this._offset != default)
            {
                this._zoomAnimator.MoveToAnimatedly(this._offset);
            }

            foreach (var taskCompletionSource in this.TranslateTaskList)
            {
                taskCompletionSource.SetResult(true);
            }

            this.TranslateTaskList.Clear();
        }
    }
}
