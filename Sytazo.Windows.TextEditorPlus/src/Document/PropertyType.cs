/*
 * Lists the kinds of property a change can touch: All, the run, paragraph and document property
 * levels, and then single run and paragraph attributes.
 */
namespace Sytazo.Windows.TextEditorPlus.Document
{
    /// <summary>
    /// 被修改的属性类型
    /// </summary>
    public enum PropertyType
    {
        All,
        RunProperty,
        ParagraphProperty,
        DocumentProperty,
        FontName,
        FontSize,
        FontStyle,
        FontWeight,
        FontVariants,
        Foreground,
        TextDecoration,
        EffectsArgs,
        Hyperlink,
        LineSpacing,
        MarginLeft,
        MarkerStyle,
        ParagraphBefore,
        ParagraphAfter,
        TextAlignment,
        TextVerticalAlignment,
        ArrangingType,
        Direction
    }
}
