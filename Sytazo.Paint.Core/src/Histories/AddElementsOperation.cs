/*
 * Records elements added to a slide so the addition can be undone and redone. Their saved data is
 * captured once, when the operation is built, and each redo writes that data back before adding
 * them again, so the elements return in the state they had when first added.
 */
using System.Collections.Generic;
using System.Linq;
using Sytazo.Windows;
using Sytazo.Windows.Storage;

namespace Sytazo.Paint.Histories
{
    public class AddElementsOperation : ElementsOperation
    {
        private readonly SaveInfo[] _objectDatas;
        private readonly bool _autoSelectAfterRedoing;

        public AddElementsOperation(Slide slide, IEnumerable<IElement> elements, bool autoSelectAfterRedoing = true)
            : base(slide, elements)
        {
            _autoSelectAfterRedoing = autoSelectAfterRedoing;
            // Captured in the order Elements enumerates, which Redo relies on to pair each element
            // with its data by index.
            _objectDatas = Elements.Select(x => x.GetObjectData()).ToArray();
        }

        public AddElementsOperation(Slide slide, IElement element, bool autoSelectAfterRedoing = true)
            : this(slide, new[] { element }, autoSelectAfterRedoing)
        {
        }

        public override void Redo()
        {
            // Restoring data before adding means the slide receives the elements already in their
            // recorded state.
            Elements.ForEach((e, i) => e.SetObjectData(_objectDatas[i]));
            Slide.Add(Elements);
            if (_autoSelectAfterRedoing == true)
            {
                Slide.Select(Elements);
            }
        }

        public override void Undo()
        {
            Slide.Remove(Elements);
            Slide.Unselect();
        }
    }
}
