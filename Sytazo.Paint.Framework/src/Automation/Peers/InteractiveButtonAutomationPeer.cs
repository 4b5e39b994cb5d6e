/*
 * Lets UI Automation clients see an InteractiveButton as a button and press it through the Invoke
 * pattern, which the peer implements itself.
 */
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Threading;
using Sytazo.Paint.Framework.Controls;

namespace Sytazo.Paint.Framework.Automation.Peers
{
    public class InteractiveButtonAutomationPeer : FrameworkElementAutomationPeer, IInvokeProvider
    {
        public InteractiveButtonAutomationPeer(InteractiveButton owner) : base(owner)
        {

        }

        protected override string GetClassNameCore()
        {
            return "InteractiveButton";
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Button;
        }

        public override object GetPattern(PatternInterface patternInterface)
        {
            // Only Invoke is answered by this peer; any other pattern goes to the base lookup.
            if (patternInterface == PatternInterface.Invoke)
                return this;

            return base.GetPattern(patternInterface);
        }

        void IInvokeProvider.Invoke()
        {
            if (!IsEnabled())
                throw new ElementNotEnabledException();

            // Queued on the dispatcher at Input priority, so Invoke returns at once and the click
            // runs later on the UI thread.
            Dispatcher.InvokeAsync(() => ((InteractiveButton) Owner).PerformClick(), DispatcherPriority.Input);
        }
    }
}
