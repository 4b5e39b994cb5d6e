/*
 * Reads the HTML payload, which caches it in the shared context, but never claims the paste:
 * Handle returns false both with and without HTML.
 */
using System.Windows;
namespace Sytazo.Windows.TextEditorPlus.Utils.Paste
{
    class HtmlDigRichDataFilter : DigRichDataFilter
    {
        public override bool Handle(DataObjectContext dataObject)
        {
            string html = dataObject.Html;
            if (string.IsNullOrEmpty(html))
            {
                return false;
            }

            return false;    // Ignore html, because RtfDigRichDataFilter has more prcise result.
        }
    }
}
