using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Sytazo.Paint.Framework.Automation.Peers;

namespace Sytazo.Paint.Framework.Controls
{
    /// <summary>
    /// A button inside an element on a slide. It does not take input itself: the board's click
    /// filter (<see cref="InteractiveButtonClickFilter"/>) hit-tests it and calls <see cref="PerformClick"/>.
    /// </summary>
    public class InteractiveButton : ContentControl
    {
        static InteractiveButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(InteractiveButton), new FrameworkPropertyMetadata(typeof(InteractiveButton)));
        }

        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent(
            nameof(Click), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(InteractiveButton));

        public event RoutedEventHandler Click
        {
            add => AddHandler(ClickEvent, value);
            remove => RemoveHandler(ClickEvent, value);
        }

        /// <summary>
        /// Raises <see cref="Click"/> as if the button had been clicked.
        /// </summary>
        public void PerformClick()
        {
            RaiseEvent(new RoutedEventArgs(ClickEvent, this));
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new InteractiveButtonAutomationPeer(this);
        }
    }
}
