/*
 * Save contract "TextPlaceholder" that extends the placeholder save data with an optional
 * rich-text payload stored under "RichText".
 */
using Sytazo.Storage;
using Sytazo.Windows.TextEditorPlus.Storage;

namespace Sytazo.Paint.Features.Elements.Texts;

[SaveInfoContract("TextPlaceholder", Description = "文本占位符")]
public class TextPlaceholderSaveInfo : PlaceholderSaveInfo
{
    [SaveInfoMember("RichText")]
    public RichTextSaveInfo? RichText { get; set; }
}
