/*
 * Undo/redo record for a change to an element's logical origin point. It stores the old and new
 * points, reapplies one of them, then reselects the element on its slide.
 */
using System.Windows; 
using System.Windows.Automation; 
using Sytazo.Paint.DeltaHelper; 
using Sytazo.Storage.Standard; 
using Sytazo.Windows; 
using Sytazo.Diagnostics.ThrowHelper; 
using Sytazo.Documents;

namespace Sytazo.Paint 
{
    internal class ChangeOriginOperation : IOperation
    {
        private readonly Point _oldValue;
        private readonly Point _newValue;
        private readonly Element _element;
        public ChangeOriginOperation(Element element, Point oldValue, Point newValue)
        {
            _oldValue = oldValue;
            _newValue = newValue;
            _element = element;
        }

        
        void IOperation.Undo()
        {
            // If the element has no Slide ancestor, for example after it is removed from the
            // visual tree, only the origin value changes and no reselection happens.
            _element.LogicalOriginPoint = _oldValue;
            Slide slide = _element.VisualAncestor<Slide>();
            if (slide == null) {return;}
            slide.Reselect(new[] { _element });
        }

        void IOperation.Redo()
        {
            _element.LogicalOriginPoint = _newValue;
            Slide slide = _element.VisualAncestor<Slide>();
            if (slide == null) { return; }
            slide.Reselect(new[] { _element });
        }
    }
}
