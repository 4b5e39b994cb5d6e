/*
 * Before input starts, moves keyboard focus to the current slide unless focus already sits inside
 * the element the input targets and that element is selected. CurrentSlide must be set before any
 * input arrives.
 */
using System.Windows;
using System.Windows.Input;
using Sytazo.Paint.Framework;
using Sytazo.Windows;

namespace Sytazo.Paint.Framework
{
    public sealed class SlideFocusModeOperation : IModePrepareOperation, IModeInputPrepareOperation
    {
        public Slide CurrentSlide { get; set; }

        public void OnSwitchOn()
        {
        }

        public void OnSwitchOff()
        {
        }

        public void OnInputStarting(ModeInputEventArgs e)
        {
            if (Keyboard.FocusedElement == null)
            {
                CurrentSlide.Focus();
                return;
            }

            var element = Keyboard.FocusedElement as Element ?? ((DependencyObject)Keyboard.FocusedElement).VisualAncestor<Element>();
            if (element == null)
            {
                CurrentSlide.Focus();
                return;
            }

            // Comparing the top group element means that focus on any member of a group counts as
            // focus on that group when the input targets the group.
            if (!Equals(element.TopGroupElement(), e.Element) || !e.Element.GetIsSelected())
            {
                CurrentSlide.Focus();
            }
        }

        void IModeInputPrepareOperation.OnInputCompleted(ModeInputEventArgs e) { }
    }
}
