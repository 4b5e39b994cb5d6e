/*
 * Restores content copied from this editor itself. The custom-format string is parsed by the
 * storage parser. When the parse yields a RichTextSaveInfo, it becomes the context's
 * RichTextProperty; otherwise Handle declines so another filter can try.
 */
using Sytazo.Windows.TextEditorPlus.Storage;
using System.Windows;

namespace Sytazo.Windows.TextEditorPlus.Utils.Paste
{
    class InnerTextFormatDigRichDataFilter : DigRichDataFilter
    {
        public override bool Handle(DataObjectContext dataObject)
        {
            var saveInfoString = dataObject.SaveInfoString;
            if (string.IsNullOrEmpty(dataObject.SaveInfoString))
            {
                return false;
            }

            // The type pattern fails for a null parse result and for any other saved type, and
            // both fall through to returning false.
            if ((TextContext.StorageParser.Parse(saveInfoString) as RichTextSaveInfo) is RichTextSaveInfo richTextSaveInfo)
            {
                dataObject.RichTextProperty = richTextSaveInfo.ToRichTextProperty();
                return true;
            }
            return false;
        }
    }
}
