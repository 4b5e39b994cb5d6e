using System.Windows.Automation;
using System.Windows.Automation.Peers;
using Sytazo.DordaVan.Controls;
using Sytazo.Windows.Localization;
using Sytazo.Windows.Notifications;

namespace Sytazo.DordaVan.Automation;

public class ContentDialogAutomationPeer : FrameworkElementAutomationPeer
{
    public ContentDialogAutomationPeer(ContentDialogBorder owner) : base(owner)
    {
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        return AutomationControlType.Pane;
    }

    protected override string GetLocalizedControlTypeCore()
    {
        // Falls back to the untranslated "ContentDialog" label when no localized string is found.
        return Lang.TryGet("Lang.AutomationUI.ContentDialog", out string? result) ? result : "ContentDialog";
    }

    protected override string GetClassNameCore()
    {
        // With no dialog attached to the owner, the class name is this peer's own type name.
        return ContentDialog.GetDialog(Owner)?.GetType().Name ?? GetType().Name;
    }

    protected override string GetNameCore()
    {
        // Empty name when there is no dialog or no title.
        return ContentDialog.GetDialog(Owner)?.Title?.ToString() ?? "";
    }

    protected override string GetAutomationIdCore()
    {
        var automationId = AutomationProperties.GetAutomationId(Owner);
        // An explicit automation id on the border wins; otherwise the dialog's Name, or an empty
        // string when no dialog is attached.
        return string.IsNullOrEmpty(automationId) ? ContentDialog.GetDialog(Owner)?.Name ?? "" : automationId;
    }

#if !NETFRAMEWORK
    protected override bool IsDialogCore()
    {
        return true;
    }
#endif
}
