/*
 * Records property changes to existing elements as a before and an after snapshot per element.
 * Undo and redo write the matching snapshot into every element, raise one change notification on
 * the slide for the whole set, and then select those elements or clear the selection, according to
 * the flag given for that direction.
 */
using System.Collections.Generic;
using System.Linq;
using Sytazo.Paint.Histories;
using Sytazo.Windows.Storage;

namespace Sytazo.Paint.Histories
{
    public class ElementsDeltaOperation : IOperation
    {
        private readonly Slide _slide;
        /// <summary>
        /// Kept as given and enumerated three times in each Redo or Undo call, so a lazy sequence
        /// is evaluated afresh on every pass.
        /// </summary>
        private readonly IEnumerable<ElementDelta> _deltas;
        /// <summary>
        /// The flags are separate per direction. For example, an edit started while the elements
        /// were selected can select them again on undo even if redo leaves nothing selected.
        /// </summary>
        private readonly bool _selectAfterUndoing;
        private readonly bool _selectAfterRedoing;

        /// <summary>
        /// 获取撤销操作中元素变化状态的集合。
        /// </summary>
        public IEnumerable<ElementDelta> Deltas
        {
            get { return _deltas; }
        }

        public ElementsDeltaOperation(Slide slide, IEnumerable<ElementDelta> deltas, bool selectAfterUndoing,
            bool selectAfterRedoing)
        {
            _slide = slide;
            _deltas = deltas;
            _selectAfterUndoing = selectAfterUndoing;
            _selectAfterRedoing = selectAfterRedoing;
        }

        /// <summary>
        /// Convenience overload for a single element; it builds one ElementDelta from the two
        /// snapshots.
        /// </summary>
        public ElementsDeltaOperation(Slide slide, IElement element, SaveInfo oldData, SaveInfo newData,
            bool selectAfterUndoing, bool selectAfterRedoing)
            : this(slide, new ElementDelta(element, oldData, newData), selectAfterUndoing, selectAfterRedoing)
        {
        }

        public ElementsDeltaOperation(Slide slide, ElementDelta delta, bool selectAfterUndoing,
            bool selectAfterRedoing)
            : this(slide, new[] { delta }, selectAfterUndoing, selectAfterRedoing)
        {
        }

        /// <summary>
        ///   <para>
        /// Executes the operation redo command.</para>
        /// </summary>
        public void Redo()
        {
            foreach (var d in this._deltas)
                d.Element.SetObjectData(d.After);

            // Raised once, after every snapshot is written, so listeners see the whole set in its
            // final state rather than one element at a time.
            this._slide.RaiseElementChangedEventFinally(this._deltas.Select(x => x.Element));
            if (this._selectAfterRedoing == true)
            {
                this._slide.Select(this._deltas.Select(x => x.Element));
            }
            else
            {
                this._slide.Unselect();
            }
        }

        /// <summary>
        ///   <para>
        /// Executes the operation undo command.</para>
        /// </summary>
        public void Undo()
        {
            foreach (var d in this._deltas)
                d.Element.SetObjectData(d.Before);

            // Same order as Redo: write the snapshots, notify, then set the selection.
            this._slide.RaiseElementChangedEventFinally(this._deltas.Select(x => x.Element));
            if (this._selectAfterUndoing == true)
            {
                this._slide.Select(this._deltas.Select(x => x.Element));
            }
            else
            {
                this._slide.Unselect();
            }
        }
    }
}
