/*
 * Extension methods that read, write and clear an element's placeholder marker, and lay a text
 * element out from a placeholder description. The first call to SetPlaceholderType attaches a new
 * extension, and later calls replace its save info. The getters read the first placeholder
 * extension found. SetToPlaceholder acts only on text elements, scaling position, size and font
 * size by one ratio.
 */
namespace Sytazo.Paint.Features.Elements.Texts;

using System;
using System.Linq;
using System.Windows;
using Sytazo.Paint.Framework;
using Sytazo.Windows.TextEditorPlus.Utils;

public static class ElementPlaceholderExtensions
{
    public static void SetPlaceholderType(this Element element, PlaceholderType type, string tips)
    {
        if (element == null)
        {
            throw new ArgumentNullException(nameof(element));
        }

        var extension = element.GetExtension<ElementPlaceholderExtension>();
        if (extension == null)
        {
            extension = new ElementPlaceholderExtension
            {
                Placeholder = new ElementPlaceholderSaveInfo()
                {
                    Type = type,
                    Tips = tips,
                }
            };
            element.Extensions.Add(extension);
        }
        else
        {
            // A fresh save info replaces the old one rather than being mutated, so an object
            // returned earlier by GetPlaceholder keeps its old values.
            extension.Placeholder = new ElementPlaceholderSaveInfo()
            {
                Type = type,
                Tips = tips
            };
        }
    }

    public static PlaceholderType GetPlaceholderType(this Element element)
    {
        var extension = element.Extensions.OfType<ElementPlaceholderExtension>().FirstOrDefault();
        // A missing extension and an extension without save info both read as None.
        if (extension?.Placeholder == null)
        {
            return PlaceholderType.None;
        }

        return extension.Placeholder.Type;
    }

    public static ElementPlaceholderSaveInfo? GetPlaceholder(this Element element)
    {
        return element.Extensions.OfType<ElementPlaceholderExtension>().FirstOrDefault()?.Placeholder;
    }

    public static bool ContainsPlaceholder(this Element element)
    {
        var extension = element.Extensions.OfType<ElementPlaceholderExtension>().FirstOrDefault();
        // True only when the type is not None, so a stored placeholder of type None counts as
        // absent.
        return extension?.Placeholder != null && PlaceholderType.None != extension.Placeholder.Type;
    }

    public static void ClearPlaceholder(this Element element)
    {
        if (element == null)
        {
            throw new ArgumentNullException(nameof(element));
        }

        for (var i = 0; i < element.Extensions.Count; i++)
        {
            if (element.Extensions[i] is ElementPlaceholderExtension)
            {
                element.Extensions.RemoveAt(i);
                // Steps back because RemoveAt shifts later items down. For example, adjacent
                // placeholder extensions at indexes 0 and 1 are both removed.
                i--;
            }
        }
    }

    public static void SetToPlaceholder(this Element element, TextPlaceholderSaveInfo ph, double ratio = 1,
        bool isApplyTextStyle = true)
    {
        if (element == null)
        {
            throw new ArgumentNullException(nameof(element));
        }

        // Elements other than TextElement pass through unchanged without error.
        switch (element)
        {
            case TextElement textElement:
                SetToPlaceholder(textElement, ph, ratio, isApplyTextStyle);
                break;
        }
    }

    private static void SetToPlaceholder(TextElement textElement, TextPlaceholderSaveInfo ph, double ratio = 1,
        bool isApplyTextStyle = true)
    {
        if (textElement == null)
        {
            throw new ArgumentNullException(nameof(textElement));
        }

        // The placeholder's own text becomes the tips.
        textElement.SetPlaceholderType(ph.Type, ph.RichText.Text);

        // 被设置成占位符的TextElement不应自动调整大小
        textElement.TextEditor.SizeToContent = SizeToContent.Manual;

        // Example: Width 200 at ratio 1.5 gives an element 300 wide, and with left and right
        // margins of 10 each the editor gets 280. Height works the same way with the top and
        // bottom margins.
        textElement.Width = ph.Width * ratio;
        textElement.TextEditor.Width = textElement.Width - textElement.MarginThickness.Left -
                                       textElement.MarginThickness.Right;

        textElement.Height = ph.Height * ratio;
        textElement.TextEditor.Height = textElement.Height - textElement.MarginThickness.Top -
                                        textElement.MarginThickness.Bottom;

        textElement.Location = new Point(ph.X * ratio, ph.Y * ratio);


        // Size and alignments come from the first run of the first paragraph; indexing throws if
        // the rich text has no paragraph or that paragraph has no run.
        var ri = ph.RichText.Paragraphs[0].TextRuns[0];
        textElement.TextEditor.FontSize = ri.FontSize * ratio;
        textElement.TextEditor.TextHorizontalAlignment = ph.RichText.Paragraphs[0].TextAlignment;
        textElement.TextEditor.TextVerticalAlignment = ph.RichText.VerticalTextAlignment;
        // Font size and alignment are always applied; only the font family depends on
        // isApplyTextStyle.
        if (isApplyTextStyle)
        {
            textElement.TextEditor.FontName = ri.FontFamily.ToFontName();
        }
    }
}
