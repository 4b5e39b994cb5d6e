/*
 * Records elements removed from a slide, capturing their saved data when the operation is built.
 * Redo writes that data back, removes them and clears the selection; undo adds them back and
 * selects them only when the board is in selector mode.
 */
using System.Collections.Generic;
using System.Linq;
using Sytazo.Paint.Selectors;
using Sytazo.Windows;
using Sytazo.Windows.Storage;

namespace Sytazo.Paint.Histories
{
    public class RemoveElementsOperation : ElementsOperation
    {
        private readonly SaveInfo[] _objectDatas;

        public RemoveElementsOperation(Slide slide, IEnumerable<IElement> elements)
            : base(slide, elements)
        {
            _objectDatas = Elements.Select(x => x.GetObjectData()).ToArray();
        }

        public RemoveElementsOperation(Slide slide, IElement element)
            : this(slide, new[] { element })
        {
        }

        public override void Redo()
        {
            // Data is matched to elements by position, in the order captured at construction.
            Elements.ForEach((e, i) => e.SetObjectData(_objectDatas[i]));
            Slide.Remove(Elements);
            Slide.Unselect();
        }

        public override void Undo()
        {
            Slide.Add(Elements);
            // Outside selector mode, restored elements are added without being selected.
            if (Slide.IsIn<SelectorMode>())
                Slide.Select(Elements);
        }
    }
}
