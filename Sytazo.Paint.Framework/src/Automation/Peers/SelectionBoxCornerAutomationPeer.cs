/*
 * Reports one corner handle of a selection box to UI Automation as a custom control, naming it
 * from a direction string supplied by whoever creates the peer.
 */
using System.Windows;
using System.Windows.Automation.Peers;

namespace Sytazo.Paint.Framework.Automation.Peers
{
    public class SelectionBoxCornerAutomationPeer : FrameworkElementAutomationPeer
    {
        private readonly string _direction;

        public SelectionBoxCornerAutomationPeer(FrameworkElement owner, string direction) : base(owner)
        {
            _direction = direction;
        }

        protected override string GetClassNameCore()
        {
            // A direction of "Left" yields "Left-Corner"; null, empty or whitespace falls back to
            // the owner's type name.
            return string.IsNullOrWhiteSpace(_direction) ? (Owner.GetType().Name) : (_direction + "-Corner");
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }
    }
}
