/*
 * Exposes a Slide to UI Automation as a custom control whose class name and item type are both the
 * fixed string "Slide".
 */
using System.Windows.Automation.Peers;

namespace Sytazo.Paint.Framework.Automation.Peers
{
    public class SlideAutomationPeer : FrameworkElementAutomationPeer
    {
        public SlideAutomationPeer(Slide slide) : base(slide)
        {

        }

        protected override string GetClassNameCore()
        {
            return "Slide";
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }

        protected override string GetItemTypeCore()
        {
            return "Slide";
        }
    }
}
