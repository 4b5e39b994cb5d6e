/*
 * Copies only the members of a TextEditorProperty that are set onto a TextEditor. Run and
 * paragraph properties go through the DocumentManager as setter lambdas tagged with their
 * PropertyType. Vertical alignment and arranging type are assigned directly on the editor. A null
 * member means "not given" and leaves the editor's current value unchanged.
 */
using Sytazo.Windows.TextEditorPlus.Document;

namespace Sytazo.Windows.TextEditorPlus.Utils
{
    /// <summary>
    /// 把 <see cref="TextEditorProperty"/> 中给出的属性设置到文本框，没有给出的属性不变
    /// </summary>
    internal static class ApplyTextEditorPropertyHelper
    {
        internal static void SetTextEditorProperty(TextEditorProperty property, TextEditor textEditor)
        {
            var documentManager = textEditor.DocumentManager;
            if (property.RunProperty != null)
            {
                documentManager.SetRunProperty(x => x.SetRunProperty(property.RunProperty), PropertyType.RunProperty);
            }

            if (property.ParagraphProperty != null)
            {
                documentManager.SetParagraphProperty(x => x.SetParagraphProperty(property.ParagraphProperty),
                    PropertyType.ParagraphProperty);
            }

            // Nullable values are checked before .Value, which would throw on null.
            if (property.TextVerticalAlignment != null)
            {
                textEditor.TextVerticalAlignment = property.TextVerticalAlignment.Value;
            }

            if (property.ArrangingType != null)
            {
                textEditor.ArrangingType = property.ArrangingType.Value;
            }
        }
    }
}
