/*
 * Presents a selection box to UI Automation as a custom control named after its runtime type.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using Sytazo.Paint.Framework.SelectionBoxs;

namespace Sytazo.Paint.Framework.Automation.Peers
{
    public class SelectionBoxAutomationPeer : FrameworkElementAutomationPeer
    {
        /// <summary>
        /// The owner must be a FrameworkElement; any other ISelectionBox fails this cast when the
        /// peer is constructed.
        /// </summary>
        public SelectionBoxAutomationPeer(ISelectionBox owner) : base((FrameworkElement) owner)
        {
        }

        protected override string GetClassNameCore()
        {
            return Owner.GetType().Name;
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }
    }
}
