/*
 * Exposes a Board to UI Automation as a pane with the fixed class name "Board", leaving every
 * other property to the framework element defaults.
 */
using System.Windows.Automation.Peers;

namespace Sytazo.Paint.Framework.Automation.Peers
{
    public class BoardAutomationPeer : FrameworkElementAutomationPeer
    {
        public BoardAutomationPeer(Board board)
            : base(board)
        {
        }

        protected override string GetClassNameCore()
        {
            return "Board";
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Pane;
        }
    }
}
