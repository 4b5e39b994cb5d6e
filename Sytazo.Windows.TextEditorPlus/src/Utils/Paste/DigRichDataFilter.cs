/*
 * Contract for paste filters: Handle returns true after setting the context's RichTextProperty, or
 * false to decline.
 */
using System.Windows;

namespace Sytazo.Windows.TextEditorPlus.Utils.Paste
{
    abstract class DigRichDataFilter
    {
        public abstract bool Handle(DataObjectContext dataObject);
    }
}
