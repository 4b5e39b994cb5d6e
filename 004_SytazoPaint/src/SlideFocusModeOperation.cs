/*
 * Manages keyboard focus for a mode. Pressing Escape moves focus back to the slide, or clears the
 * selection if the slide already has focus. Starting input moves focus to the slide unless the
 * focused element belongs to the selected element being pressed. KeyDown is added and removed on
 * CurrentSlide, so the slide must stay the same between switch-on and switch-off.
 */
using System.Windows;
using System.Windows.Input;
using Sytazo.Windows;

namespace Sytazo.Paint
{
    public sealed class SlideFocusModeOperation : IModePrepareOperation, IModeInputPrepareOperation
    {
        public Slide CurrentSlide { get; set; }

        public void OnSwitchOn()
        {
            CurrentSlide.KeyDown += CurrentSlide_OnKeyDown;
        }

        public void OnSwitchOff()
        {
            CurrentSlide.KeyDown -= CurrentSlide_OnKeyDown;
        }

        private void CurrentSlide_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Repeated key events and Escape with any modifier key are ignored.
            if (e.Key == Key.Escape && !e.IsRepeat && Keyboard.Modifiers == ModifierKeys.None)
            {
                if (CurrentSlide.IsFocused)
                {
                    CurrentSlide.Unselect();
                }
                else
                {
                    CurrentSlide.Focus();
                }
            }
        }

        public void OnInputStarting(ModeInputEventArgs e)
        {
            if (Keyboard.FocusedElement == null)
            {
                CurrentSlide.Focus();
            }
            else
            {
                var element = (Keyboard.FocusedElement as Element) ?? ((DependencyObject)Keyboard.FocusedElement).VisualAncestor<Element>();
                if (element == null)
                {
                    CurrentSlide.Focus();
                }
                else if (!Equals(element.TopGroupElement(), e.Element) || !e.Element.GetIsSelected())
                {
                    // Reached when the focused element's top group differs from e.Element or
                    // e.Element is not selected; a null e.Element makes Equals false and
                    // short-circuits the GetIsSelected call.
                    CurrentSlide.Focus();
                }
            }
        }

        void IModeInputPrepareOperation.OnInputCompleted(ModeInputEventArgs e)
        {
        }
    }
}
