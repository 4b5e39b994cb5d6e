/*
 * Adds and removes single or multiple elements and checks whether an element is present. It finds
 * an element by string id, selects a set of elements or clears the selection.
 */
using System.Collections.Generic;

namespace Sytazo.Paint
{
    public interface IElementsService
    {
        void AddElement(IElement element);
        void AddElements(IEnumerable<IElement> elements);
        void RemoveElement(IElement element);
        void RemoveElements(IEnumerable<IElement> elements);
        bool ContainsElement(IElement element);

        void SelectElements(IEnumerable<IElement> elements);
        IElement GetElementById(string id);
        void Unselect();
    }
}
