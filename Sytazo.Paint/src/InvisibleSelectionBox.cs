/*
 * A selection box over a given set of elements that creates no automation peer, so it is not
 * exposed to UI Automation clients.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Automation.Peers;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.SelectionBoxs;

namespace Sytazo.Paint
{
    public class InvisibleSelectionBox : SingleSelectionBoxBase
    {
        public InvisibleSelectionBox(IEnumerable<Element> elements)
        {
            // A passed-in list is kept by reference, so later changes to it show here; any other
            // sequence is copied once into an array.
            SelectedElements = elements as IList<Element> ?? elements.ToArray();
        }

        protected override AutomationPeer OnCreateAutomationPeer() => null;
    }
}
