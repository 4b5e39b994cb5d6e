/*
 * Border that gives UI Automation clients a ContentDialogAutomationPeer describing its attached
 * dialog.
 */
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Sytazo.DordaVan.Automation;

namespace Sytazo.DordaVan.Controls;

public class ContentDialogBorder : Border
{
    protected override AutomationPeer OnCreateAutomationPeer()
    {
        // Each call builds a fresh peer bound to this border.
        return new ContentDialogAutomationPeer(this);
    }
}
