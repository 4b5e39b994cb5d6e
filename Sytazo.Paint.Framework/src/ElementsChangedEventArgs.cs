/*
 * Event data for element changes on one slide. It holds a list of ElementDelta entries, the slide,
 * and whether the change process has ended.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 元素变化事件参数
    /// </summary>
    public class ElementsChangedEventArgs : EventArgs
    {
        private ICollection<ElementDelta> deltaCollection;
        private Slide slide;
        private bool isFinalState;

        public ElementsChangedEventArgs(
            IEnumerable<ElementDelta> deltaCollection,
            Slide slide,
            bool isFinalState = true)
        {
            // ToList copies the deltas once, so a lazy sequence is evaluated here and later
            // changes to the source do not show. A null sequence throws.
            this.DeltaCollection = deltaCollection.ToList();
            this.Slide = slide;
            // Defaults to true. False marks an intermediate step during which, as noted below,
            // there is no undo stack.
            this.IsFinalState = isFinalState;
        }

        public ICollection<ElementDelta> DeltaCollection
        {
            get => this.deltaCollection;
            private set => this.deltaCollection = value;
        }

        public Slide Slide
        {
            get => this.slide;
            private set => this.slide = value;
        }

        /// <summary>
        /// 是否为终结状态，
        /// True：整个过程结束，可以用此时相关操作
        /// False：过程中，此时道具场景可能不稳定（无撤销栈）
        /// </summary>
        public bool IsFinalState
        {
            get => this.isFinalState;
            private set => this.isFinalState = value;
        }
    }
}
