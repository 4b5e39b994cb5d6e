/*
 * Adding and removing elements as undoable operations sharing one base. AddElementsOperation adds
 * on Redo and removes on Undo, and RemoveElementsOperation does the opposite. The base holds the
 * slide and a fixed array of elements, and its two helpers make the actual slide calls.
 */
using System.Collections.Generic;
using System.Linq;
using Sytazo.Documents;
using Sytazo.Paint;

namespace Sytazo.Paint.Operations
{
    public class AddElementsOperation : ElementsOperation
    {
        public AddElementsOperation(Slide slide, IEnumerable<Element> elements)
            : base(slide, elements)
        {
        }

        public AddElementsOperation(Slide slide, Element element)
            : this(slide, new[] {element})
        {
        }

        public override void Undo()
        {
            RemoveElements();
        }

        public override void Redo()
        {
            AddElements();
        }
    }

    public abstract class ElementsOperation : IOperation
    {
        private readonly Slide _slide;
        private readonly Element[] _elements;

        public abstract void Undo();

        public abstract void Redo();

        protected ElementsOperation(Slide slide, IEnumerable<Element> elements)
        {
            _slide = slide;
            // Copied into an array, so later changes to the source sequence do not alter what is
            // added or removed.
            _elements = elements.ToArray();
        }

        protected ElementsOperation(Slide slide, Element element)
        {
            _slide = slide;
            _elements = new[] {element};
        }

        protected void AddElements()
        {
            _slide.Add(_elements);
        }

        protected void RemoveElements()
        {
            // Asks the slide to drop its selection before the elements are removed.
            _slide.TryUnselect();
            _slide.Remove(_elements);
        }
    }

    public class RemoveElementsOperation : ElementsOperation
    {
        public RemoveElementsOperation(Slide slide, IEnumerable<Element> elements)
            : base(slide, elements)
        {
        }

        public RemoveElementsOperation(Slide slide, Element element)
            : this(slide, new[] {element})
        {
        }

        public override void Redo()
        {
            RemoveElements();
        }

        public override void Undo()
        {
            AddElements();
        }
    }
}
