/*
 * Reports whether the mouse, or if not the stylus, is directly over a Run or Paragraph of document
 * text.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Sytazo.Paint.Texts
{
    internal static class TextModeCommonFunction
    {
        /// <summary>
        /// 检测选中的是不是RichText中的文本
        /// </summary>
        internal static bool IsHitTextElement()
        {
            // DirectlyOver yields null here when the element under the pointer is not a
            // TextElement, and then the stylus is tried.
            var text = FindVisualParent(Mouse.DirectlyOver as TextElement) ?? FindVisualParent(Stylus.DirectlyOver as TextElement);
            if (text == null)
            {
                return false;
            }
            var type = text.GetType();
            // Only the exact types Run and Paragraph count; subclasses of them do not.
            return type == typeof(Run) || type == typeof(Paragraph);
        }

        internal static T FindVisualParent<T>(T element) where T : TextElement
        {
            // The argument is already of type T, so a non-null element is returned on the first
            // pass and null returns null.
            var parent = element as TextElement;
            while (parent != null)
            {
                var correctlyTyped = parent as T;
                if (correctlyTyped != null)
                {
                    return correctlyTyped;
                }
                parent = VisualTreeHelper.GetParent(parent) as T;
            }
            return null;
        }
    }
}
