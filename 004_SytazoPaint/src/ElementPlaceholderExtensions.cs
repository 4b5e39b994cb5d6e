/*
 * Marks an element as a placeholder and queries or clears that mark through its
 * ElementPlaceholderExtension. SetToPlaceholder lays out a TextElement from a
 * TextPlaceholderSaveInfo: it records the placeholder type and tips, then sizes, positions and
 * styles the text editor, scaling every length by a ratio.
 */
using Sytazo.Paint.Texts;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Windows.TextEditor.Storage;

namespace Sytazo.Paint
{
    public static class ElementPlaceholderExtensions
    {
        public static void SetPlaceholderType(this Element element, PlaceholderType type, string tips)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            var phElement = element.Extensions.OfType<ElementPlaceholderExtension>().FirstOrDefault();
            if (phElement == null)
            {
                // An existing extension is reused when there is one, but its Placeholder is always
                // replaced with a new save info object instead of editing the old one.
                phElement = new ElementPlaceholderExtension() { Placeholder = new ElementPlaceholderSaveInfo() { Type = type, Tips = tips } };
                element.Extensions.Add(phElement);
            }
            else
            {
                phElement.Placeholder = new ElementPlaceholderSaveInfo() { Type = type, Tips = tips };
            }
        }

        public static PlaceholderType GetPlaceholderType(this Element element)
        {
            var phElement = element.Extensions.OfType<ElementPlaceholderExtension>().FirstOrDefault();
            // No extension, no placeholder info, or type None all read as None.
            if (phElement?.Placeholder == null || phElement.Placeholder.Type == PlaceholderType.None)
            {
                return PlaceholderType.None;
            }

            return phElement.Placeholder.Type;
        }

        public static ElementPlaceholderSaveInfo GetPlaceholder(this Element element)
        {
            var phElement = element.Extensions.OfType<ElementPlaceholderExtension>().FirstOrDefault();
            return phElement?.Placeholder;
        }

        public static bool ContainsPlaceholder(this Element element)
        {
            var phElement = element.Extensions.OfType<ElementPlaceholderExtension>().FirstOrDefault();
            return phElement?.Placeholder != null && phElement.Placeholder.Type != PlaceholderType.None;
        }

        public static void ClearPlaceholder(this Element element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            // Removes every placeholder extension, not just the first. The --i step keeps the
            // index on the item that slid into the removed slot. For example, with [P, P, X],
            // removing at 0 leaves [P, X], and i returns to 0 to test the second P.
            for (int i = 0; i < element.Extensions.Count; ++i)
            {
                if (element.Extensions[i] is ElementPlaceholderExtension)
                {
                    element.Extensions.RemoveAt(i);
                    --i;
                }
            }
        }
        public static void SetToPlaceholder(this Element element, TextPlaceholderSaveInfo ph, double ratio = 1, bool isApplyTextStyle = true)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            // Only text elements are handled; for any other element this does nothing.
            if (element is TextElement)
            {
                SetToPlaceholder((TextElement)element, ph, ratio, isApplyTextStyle);
                return;
            }
        }

        private static void SetToPlaceholder(TextElement textElement, TextPlaceholderSaveInfo ph, double ratio = 1, bool isApplyTextStyle = true)
        {
            if (textElement == null)
            {
                throw new ArgumentNullException(nameof(textElement));
            }

            textElement.SetPlaceholderType(ph.Type, ph.RichText.Text);

            // Sizing is set to manual so the explicit widths and heights below are kept.
            textElement.TextEditor.SizeToContent = SizeToContent.Manual;
            textElement.Width = ph.Width * ratio;
            // The editor gets the element's size less its margins. A Width of 400 with ratio 0.5
            // gives 200, and margins of 10 on the left and right leave 180 for the editor.
            textElement.TextEditor.Width = textElement.Width - textElement.MarginThickness.Left - textElement.MarginThickness.Right;
            textElement.Height = ph.Height * ratio;
            textElement.TextEditor.Height = textElement.Height - textElement.MarginThickness.Top - textElement.MarginThickness.Bottom;
            textElement.Location = new Point(ph.X * ratio, ph.Y * ratio);

            // Font size and horizontal alignment come from the first run of the first line only,
            // so the rich text must hold at least one line with one run.
            var textRun = ph.RichText.TextLines[0].TextRuns[0];
            textElement.TextEditor.RenderFontSize = textRun.FontSize * ratio;
            textElement.TextEditor.TextHorizontalAlignment = ph.RichText.TextLines[0].TextAlignment;
            textElement.TextEditor.TextVerticalAlignment = Converter.Convert(ph.RichText.VerticalTextAlignment);

            if (isApplyTextStyle)
            {
                // Only the family is taken from the run, and only when isApplyTextStyle is set.
                textElement.TextEditor.RenderFontFamily = new FontFamily(textRun.FontFamily.Source);
            }

            textElement.TextEditor.TextArea.TextView.Redraw();
        }
    }
}
