/*
 * Reports CustomDropDownBox to UI Automation with the ComboBox control type, so accessibility
 * tools see it as a standard drop-down.
 */
using Sytazo.DordaVan.Controls;
using System.Windows.Automation.Peers;

namespace Sytazo.DordaVan.Automation
{
    public class CustomDropDownBoxAutomationPeer : FrameworkElementAutomationPeer
    {
        public CustomDropDownBoxAutomationPeer(CustomDropDownBox owner) : base(owner) { }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.ComboBox;
        }
    }
}
