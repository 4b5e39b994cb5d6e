/*
 * Obsolete undoable step that replays caller-supplied callbacks on elements of one slide. It is
 * marked obsolete with error set to true, so any use fails to compile. Only element ids are
 * stored. Each undo or redo resolves them on the slide and invokes the callback once per id, in
 * the order given.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint.Operations
{
    [Obsolete("请不要使用这个类，因为传入的 Action 不能序列化，而且会引用其他的类，就会出现内存泄露", true)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ElementActionOperation<T>: OperationBase where T:Element
    {
        private readonly string[] targetElementIds;
        private readonly Action<T> undo;
        private readonly Action<T> redo;

        public ElementActionOperation([NotNull] Slide slide, [NotNull] IEnumerable<T> elements, [NotNull] Action<T> undo,
            [NotNull] Action<T> redo): base(slide.Id)
        {
            // A null sequence becomes null through ?. and reaches the throw; otherwise the
            // elements are reduced to their ids.
            this.targetElementIds = elements?.Select(x=>x.Id).ToArray()?? throw new ArgumentNullException(nameof(elements));
            this.undo = undo ?? throw new ArgumentNullException(nameof(undo));
            this.redo = redo ?? throw new ArgumentNullException(nameof(redo));
        }

        public ElementActionOperation([NotNull] Slide slide, [NotNull] T element, [NotNull] Action<T> undo,
            [NotNull] Action<T> redo) : base(slide.Id)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }
            this.targetElementIds = new[] {element.Id};
            this.undo = undo ?? throw new ArgumentNullException(nameof(undo));
            this.redo = redo ?? throw new ArgumentNullException(nameof(redo));
        }
        [Obsolete]
        public override void Undo()
        {
            var slide = GetSlide();
            // Elements are resolved again on every call. A found element that is not a T makes the
            // cast throw InvalidCastException.
            foreach (var element in targetElementIds.Select(x => (T) slide.GetElementById(x)))
            {
                undo.Invoke(element);
            }
        }
        [Obsolete]
        public override void Redo()
        {
            var slide = GetSlide();
            foreach (var element in targetElementIds.Select(x => (T)slide.GetElementById(x)))
            {
                redo.Invoke(element);
            }
        }
    }
}
