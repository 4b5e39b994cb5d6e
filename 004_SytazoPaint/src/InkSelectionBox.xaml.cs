/*
 * Holds the inks of a selection as a list of elements. Callers grow and shrink it through Add and
 * Remove, or replace it through the interface property.
 */
using System.Collections.Generic;
using System.Linq;
using Sytazo.Linq;
using Sytazo.Paint.Inks;

namespace Sytazo.Paint
{
    public partial class InkSelectionBox : ISelectionBox
    {
        private List<Element> _inks;

        public InkSelectionBox(IEnumerable<Ink> inks)
        {
            InitializeComponent();
            // OfType keeps only inks that are Elements and drops the rest.
            _inks = inks.OfType<Element>().ToList();
        }

        IList<Element> ISelectionBox.SelectedElements
        {
            get { return _inks; }
            // A List value is kept as the same instance, so later Add and Remove also change the
            // caller's list; any other list is copied.
            set { _inks = value as List<Element> ?? value.ToList(); }
        }

        public void Add(IEnumerable<Ink> inks)
        {
            _inks.AddRange(inks.OfType<Element>());
        }

        public void Remove(IEnumerable<Ink> inks)
        {
            foreach (var ink in inks.OfType<Element>())
            {
                // List.Remove drops only the first match, so an ink added twice is still selected
                // once after one removal.
                _inks.Remove(ink);
            }
        }

        public bool ContainsInks
        {
            get { return _inks.Any(); }
        }
    }
}
