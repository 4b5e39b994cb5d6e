/*
 * A Control for a corner of the combined selection box whose one behavior is reporting itself to
 * UI automation through a corner peer carrying its Name.
 */
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Sytazo.Paint.Framework.Automation.Peers;

namespace Sytazo.Paint.Features.SelectionBoxs
{
    public class CombinedSelectionBoxCorner : Control
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new SelectionBoxCornerAutomationPeer(this, this.Name as string);
        }
    }
}
