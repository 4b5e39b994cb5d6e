using System;
using System.ComponentModel;
using System.Windows;

// ReSharper disable InconsistentNaming

namespace Sytazo.Windows.TextEditorPlus.Document
{
    using FontName = String;
    using FontSize = Double;

    /// <summary>
    /// 富文本功能标志
    /// </summary>
    public static class Features
    {
        /// <summary>
        /// 获取 Style 功能富集状态
        /// </summary>
        [Obsolete("请使用只读版本 SetStyleReadOnlyFeature 代替，此属性每次获取都将进行一次拷贝")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Feature SetStyleFeature => SetStyleReadOnlyFeature.Clone();

        /// <summary>
        /// 获取 CCP 功能富集状态
        /// </summary>
        [Obsolete("请使用只读版本 CcpReadOnlyFeature 代替，此属性每次获取都将进行一次拷贝")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Feature CcpFeature => CcpReadOnlyFeature.Clone();

        /// <summary>
        /// 获取 Edit 功能环境
        /// </summary>
        [Obsolete("请使用只读版本 EditReadOnlyFeature 代替，此属性每次获取都将进行一次拷贝")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Feature EditFeature => EditReadOnlyFeature.Clone();

        /// <summary>
        /// 获取 Hyperlink 功能环境
        /// </summary>
        [Obsolete("请使用只读版本 HyperlinkReadOnlyFeature 代替，此属性每次获取都将进行一次拷贝")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Feature HyperlinkFeature => HyperlinkReadOnlyFeature.Clone();

        /// <summary>
        /// 获取 AlignVertical 功能环境
        /// </summary>
        [Obsolete("请使用只读版本 AlignVerticalReadOnlyFeature 代替，此属性每次获取都将进行一次拷贝")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Feature AlignVerticalFeature => AlignVerticalReadOnlyFeature.Clone();

        /// <summary>
        /// 获取全集功能环境
        /// </summary>
        public static Feature FullFeature => FullReadOnlyFeature.Clone();

        /// <summary>
        /// IncreaseFontSize 只读功能
        /// </summary>
        [Obsolete("请使用只读版本 IncreaseFontSizeReadOnlyFeature 代替，此属性每次获取都将进行一次拷贝")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Feature IncreaseFontSize => IncreaseFontSizeReadOnlyFeature.Clone();

        /// <summary>
        /// DecreaseFontSize 只读功能
        /// </summary>
        [Obsolete("请使用只读版本 DecreaseFontSizeReadOnlyFeature 代替，此属性每次获取都将进行一次拷贝")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Feature DecreaseFontSize => DecreaseFontSizeReadOnlyFeature.Clone();

        /// <summary>
        /// SetFontSize 只读功能
        /// </summary>
        [Obsolete("请使用只读版本 SetFontSizeReadOnlyFeature 代替，此属性每次获取都将进行一次拷贝")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Feature SetFontSize => SetFontSizeReadOnlyFeature.Clone();

        /// <summary>
        /// SetFontFamily 只读功能
        /// </summary>
        [Obsolete("为了有更好的字体回退策略，请使用 SetFontNameReadOnlyFeature 替代。", true)]
        public static readonly SingleFeature SetFontFamilyReadOnlyFeature = new ("SetFontFamily");

        /// <summary>
        /// This property is marked obsolete with the error flag set, so any code that uses it fails
        /// to compile rather than just getting a warning. Its backing field,
        /// SetFontFamilyReadOnlyFeature, carries the same error-level mark. The "SetFontFamily"
        /// single is not listed in SetStyleReadOnlyFeature or in any other group below. The style
        /// group uses SetFontNameReadOnlyFeature in its place. As a result, the full set never
        /// contains this name.
        /// </summary>
        [Obsolete("请使用只读版本 SetFontNameReadOnlyFeature 代替，此属性每次获取都将进行一次拷贝", true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Feature SetFontFamily => SetFontFamilyReadOnlyFeature.Clone();

        /// <summary>
        /// SetFontName 只读功能
        /// </summary>
        public static readonly SingleFeature SetFontNameReadOnlyFeature = new ("SetFontName");

        /// <summary>
        /// SetForeground 只读功能
        /// </summary>
        [Obsolete("请使用只读版本 SetForegroundReadOnlyFeature 代替，此属性每次获取都将进行一次拷贝")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Feature SetForeground => SetForegroundReadOnlyFeature.Clone();

        /// <summary>
        /// SetTextEffects 只读功能
        /// </summary>
        [Obsolete("请使用只读版本 SetTextEffectsReadOnlyFeature 代替，此属性每次获取都将进行一次拷贝")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Feature SetTextEffects => SetTextEffectsReadOnlyFeature.Clone();

        /// <summary>
        /// ToggleUnderline 只读功能
        /// </summary>
        [Obsolete("请使用只读版本 ToggleUnderlineReadOnlyFeature 代替，此属性每次获取都将进行一次拷贝")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Feature ToggleUnderline => ToggleUnderlineReadOnlyFeature.Clone();

        /// <summary>
        /// ToggleBold 只读功能
        /// </summary>
        [Obsolete("请使用只读版本 ToggleBoldReadOnlyFeature 代替，此属性每次获取都将进行一次拷贝")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Feature ToggleBold => ToggleBoldReadOnlyFeature.Clone();

        /// <summary>
        /// ToggleItalic 只读功能
        /// </summary>
        [Obsolete("请使用只读版本 ToggleItalicReadOnlyFeature 代替，此属性每次获取都将进行一次拷贝")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Feature ToggleItalic => ToggleItalicReadOnlyFeature.Clone();

        /// <summary>
        /// SetFontSubscript 只读功能
        /// </summary>
        [Obsolete("请使用只读版本 SetFontSubscriptReadOnlyFeature 代替，此属性每次获取都将进行一次拷贝")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Feature SetFontSubscript => SetFontSubscriptReadOnlyFeature.Clone();

        /// <summary>
        /// SetFontSuperscript 只读功能
        /// </summary>
        [Obsolete("请使用只读版本 SetFontSuperscriptReadOnlyFeature 代替，此属性每次获取都将进行一次拷贝")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Feature SetFontSuperscript => SetFontSuperscriptReadOnlyFeature.Clone();

        /// <summary>
        /// ApplyFormatPainter 只读功能
        /// </summary>
        [Obsolete("请使用只读版本 ApplyFormatPainterReadOnlyFeature 代替，此属性每次获取都将进行一次拷贝")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Feature ApplyFormatPainter => ApplyFormatPainterReadOnlyFeature.Clone();

        /// <summary>
        /// SetMarker 只读功能
        /// </summary>
        [Obsolete("请使用只读版本 SetMarkerReadOnlyFeature 代替，此属性每次获取都将进行一次拷贝")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Feature SetMarker => SetMarkerReadOnlyFeature.Clone();

        /// <summary>
        /// SetLineSpace 只读功能
        /// </summary>
        [Obsolete("请使用只读版本 SetLineSpaceReadOnlyFeature 代替，此属性每次获取都将进行一次拷贝")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Feature SetLineSpace => SetLineSpaceReadOnlyFeature.Clone();

        /// <summary>
        /// SetLineSpacingStrategy 只读功能
        /// </summary>
        [Obsolete("请使用只读版本 SetLineSpacingStrategyReadOnlyFeature 代替，此属性每次获取都将进行一次拷贝")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Feature SetLineSpacingStrategy =>
            SetLineSpacingStrategyReadOnlyFeature.Clone();

        /// <summary>
        /// DecreaseIndentation 只读功能
        /// </summary>
        [Obsolete("请使用只读版本 DecreaseIndentationReadOnlyFeature 代替，此属性每次获取都将进行一次拷贝")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Feature DecreaseIndentation => DecreaseIndentationReadOnlyFeature.Clone();

        /// <summary>
        /// IncreaseIndentation 只读功能
        /// </summary>
        [Obsolete("请使用只读版本 IncreaseIndentationReadOnlyFeature 代替，此属性每次获取都将进行一次拷贝")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Feature IncreaseIndentation =>
            IncreaseIndentationReadOnlyFeature.Clone();

        /// <summary>
        /// AlignLeft 只读功能
        /// </summary>
        [Obsolete("请使用只读版本 AlignLeftReadOnlyFeature 代替，此属性每次获取都将进行一次拷贝")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Feature AlignLeft => AlignLeftReadOnlyFeature.Clone();

        /// <summary>
        /// AlignCenter 只读功能
        /// </summary>
        [Obsolete("请使用只读版本 AlignCenterReadOnlyFeature 代替，此属性每次获取都将进行一次拷贝")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Feature AlignCenter => AlignCenterReadOnlyFeature.Clone();

        /// <summary>
        /// AlignRight 只读功能
        /// </summary>
        [Obsolete("请使用只读版本 AlignRightReadOnlyFeature 代替，此属性每次获取都将进行一次拷贝")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Feature AlignRight => AlignRightReadOnlyFeature.Clone();

        /// <summary>
        /// AlignJustify 只读功能
        /// </summary>
        [Obsolete("请使用只读版本 AlignJustifyReadOnlyFeature 代替，此属性每次获取都将进行一次拷贝")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Feature AlignJustify => AlignJustifyReadOnlyFeature.Clone();

        /// <summary>
        /// AlignTop 只读功能
        /// </summary>
        [Obsolete("请使用只读版本 AlignTopReadOnlyFeature 代替，此属性每次获取都将进行一次拷贝")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Feature AlignTop => AlignTopReadOnlyFeature.Clone();

        /// <summary>
        /// AlignVerticalCenter 只读功能
        /// </summary>
        [Obsolete("请使用只读版本 AlignVerticalCenterReadOnlyFeature 代替，此属性每次获取都将进行一次拷贝")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Feature AlignVerticalCenter =>
            AlignVerticalCenterReadOnlyFeature.Clone();

        /// <summary>
        /// AlignBottom 只读功能
        /// </summary>
        [Obsolete("请使用只读版本 AlignBottomReadOnlyFeature 代替，此属性每次获取都将进行一次拷贝")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Feature AlignBottom => AlignBottomReadOnlyFeature.Clone();

        /// <summary>
        /// Reset 只读功能
        /// </summary>
        [Obsolete("请使用只读版本 ResetReadOnlyFeature 代替，此属性每次获取都将进行一次拷贝")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Feature Reset => ResetReadOnlyFeature.Clone();

        /// <summary>
        /// SetParagraphSpaceBefore 只读功能
        /// </summary>
        [Obsolete("请使用只读版本 SetParagraphSpaceBeforeReadOnlyFeature 代替，此属性每次获取都将进行一次拷贝")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Feature SetParagraphSpaceBefore =>
            SetParagraphSpaceBeforeReadOnlyFeature.Clone();

        /// <summary>
        /// SetParagraphSpaceAfter 只读功能
        /// </summary>
        [Obsolete("请使用只读版本 SetParagraphSpaceAfterReadOnlyFeature 代替，此属性每次获取都将进行一次拷贝")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Feature SetParagraphSpaceAfter =>
            SetParagraphSpaceAfterReadOnlyFeature.Clone();

        /// <summary>
        /// IncreaseFontSize 只读功能
        /// </summary>
        public static readonly SingleFeature IncreaseFontSizeReadOnlyFeature = new ("IncreaseFontSize");

        /// <summary>
        /// DecreaseFontSize 只读功能
        /// </summary>
        public static readonly SingleFeature DecreaseFontSizeReadOnlyFeature = new ("DecreaseFontSize");

        /// <summary>
        /// SetFontSize 只读功能
        /// </summary>
        public static readonly SingleFeature SetFontSizeReadOnlyFeature = new ("SetFontSize");

        /// <summary>
        /// SetForeground 只读功能
        /// </summary>
        public static readonly SingleFeature SetForegroundReadOnlyFeature = new ("SetForeground");

        /// <summary>
        /// SetTextEffects 只读功能
        /// </summary>
        public static readonly SingleFeature SetTextEffectsReadOnlyFeature = new ("SetTextEffects");

        /// <summary>
        /// ToggleUnderline 只读功能
        /// </summary>
        public static readonly SingleFeature ToggleUnderlineReadOnlyFeature = new ("ToggleUnderline");
        
        /// <summary>
        /// ToggleStrikethrough 只读功能
        /// </summary>
        public static readonly SingleFeature ToggleStrikethrough = new ("ToggleStrikethrough");

        /// <summary>
        /// ToggleBold 只读功能
        /// </summary>
        public static readonly SingleFeature ToggleBoldReadOnlyFeature = new ("ToggleBold");

        /// <summary>
        /// ToggleItalic 只读功能
        /// </summary>
        public static readonly SingleFeature ToggleItalicReadOnlyFeature = new ("ToggleItalic");

        /// <summary>
        /// SetFontSubscript 只读功能
        /// </summary>
        public static readonly SingleFeature SetFontSubscriptReadOnlyFeature = new ("ToggleSubscript");

        /// <summary>
        /// SetFontSuperscript 只读功能
        /// </summary>
        public static readonly SingleFeature SetFontSuperscriptReadOnlyFeature = new ("ToggleSuperscript");

        /// <summary>
        /// ApplyFormatPainter 只读功能
        /// </summary>
        public static readonly SingleFeature ApplyFormatPainterReadOnlyFeature = new ("ApplyFormatPainter");

        /// <summary>
        /// SetMarker 只读功能
        /// </summary>
        public static readonly SingleFeature SetMarkerReadOnlyFeature = new ("SetMarker");

        /// <summary>
        /// SetLineSpace 只读功能
        /// </summary>
        public static readonly SingleFeature SetLineSpaceReadOnlyFeature = new ("SetLineSpace");

        /// <summary>
        /// SetLineSpacingStrategy 只读功能
        /// </summary>
        public static readonly SingleFeature SetLineSpacingStrategyReadOnlyFeature =
            new ("SetLineSpacingStrategy");

        /// <summary>
        /// DecreaseIndentation 只读功能
        /// </summary>
        public static readonly SingleFeature DecreaseIndentationReadOnlyFeature = new ("DecreaseIndentation");

        /// <summary>
        /// IncreaseIndentation 只读功能
        /// </summary>
        public static readonly SingleFeature IncreaseIndentationReadOnlyFeature =
            new ("IncreaseIndentation");

        /// <summary>
        /// AlignLeft 只读功能
        /// </summary>
        public static readonly SingleFeature AlignLeftReadOnlyFeature = new ("AlignLeft");

        /// <summary>
        /// AlignCenter 只读功能
        /// </summary>
        public static readonly SingleFeature AlignCenterReadOnlyFeature = new ("AlignCenter");

        /// <summary>
        /// AlignRight 只读功能
        /// </summary>
        public static readonly SingleFeature AlignRightReadOnlyFeature = new ("AlignRight");

        /// <summary>
        /// AlignJustify 只读功能
        /// </summary>
        public static readonly SingleFeature AlignJustifyReadOnlyFeature = new ("AlignJustify");

        /// <summary>
        /// AlignTop 只读功能
        /// </summary>
        public static readonly SingleFeature AlignTopReadOnlyFeature = new ("AlignTop");

        /// <summary>
        /// AlignVerticalCenter 只读功能
        /// </summary>
        public static readonly SingleFeature AlignVerticalCenterReadOnlyFeature =
            new ("AlignVerticalCenter");

        /// <summary>
        /// AlignBottom 只读功能
        /// </summary>
        public static readonly SingleFeature AlignBottomReadOnlyFeature = new ("AlignBottom");

        /// <summary>
        /// Reset 只读功能
        /// </summary>
        public static readonly SingleFeature ResetReadOnlyFeature = new ("Reset");

        /// <summary>
        /// SetParagraphSpaceBefore 只读功能
        /// </summary>
        public static readonly SingleFeature SetParagraphSpaceBeforeReadOnlyFeature =
            new ("SetParagraphSpaceBefore");

        /// <summary>
        /// SetParagraphSpaceAfter 只读功能
        /// </summary>
        public static readonly SingleFeature SetParagraphSpaceAfterReadOnlyFeature =
            new ("SetParagraphSpaceAfter");

        /// <summary>
        /// SetDirection 只读功能
        /// </summary>
        public static readonly SingleFeature SetDirectionReadOnlyFeature = new ("SetDirection");
        
        /// <summary>
        /// EditText 只读功能
        /// </summary>
        [Obsolete("请使用只读版本 EditTextReadOnlyFeature 代替，此属性每次获取都将进行一次拷贝")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Feature EditText => EditTextReadOnlyFeature.Clone();

        /// <summary>
        /// Select 只读功能
        /// </summary>
        [Obsolete("请使用只读版本 SelectReadOnlyFeature 代替，此属性每次获取都将进行一次拷贝")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Feature Select => SelectReadOnlyFeature.Clone();

        /// <summary>
        /// DragText 只读功能
        /// </summary>
        [Obsolete("请使用只读版本 DragTextReadOnlyFeature 代替，此属性每次获取都将进行一次拷贝")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Feature DragText => DragTextReadOnlyFeature.Clone();

        /// <summary>
        /// CaretAnimation 只读功能
        /// </summary>
        [Obsolete("请使用只读版本 CaretAnimationReadOnlyFeature 代替，此属性每次获取都将进行一次拷贝")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Feature CaretAnimation => CaretAnimationReadOnlyFeature.Clone();

        /// <summary>
        /// Caret 只读功能
        /// </summary>
        [Obsolete("请使用只读版本 CaretReadOnlyFeature 代替，此属性每次获取都将进行一次拷贝")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Feature Caret => CaretReadOnlyFeature.Clone();

        /// <summary>
        /// ChangeHyperlink 只读功能
        /// </summary>
        [Obsolete("请使用只读版本 ChangeHyperlinkReadOnlyFeature 代替，此属性每次获取都将进行一次拷贝")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Feature ChangeHyperlink => ChangeHyperlinkReadOnlyFeature.Clone();

        /// <summary>
        /// ContextMenuOpenHyperlink 只读功能
        /// </summary>
        [Obsolete("请使用只读版本 ContextMenuOpenHyperlinkReadOnlyFeature 代替，此属性每次获取都将进行一次拷贝")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Feature ContextMenuOpenHyperlink => ContextMenuOpenHyperlinkReadOnlyFeature.Clone();

        /// <summary>
        /// HyperlinkMouseHot 只读功能
        /// </summary>
        [Obsolete("请使用只读版本 HyperlinkMouseHotReadOnlyFeature 代替，此属性每次获取都将进行一次拷贝")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Feature HyperlinkMouseHot => HyperlinkMouseHotReadOnlyFeature.Clone();

        /// <summary>
        /// Copy 只读功能
        /// </summary>
        [Obsolete("请使用只读版本 CopyReadOnlyFeature 代替，此属性每次获取都将进行一次拷贝")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Feature Copy => CopyReadOnlyFeature.Clone();

        /// <summary>
        /// Cut 只读功能
        /// </summary>
        [Obsolete("请使用只读版本 CutReadOnlyFeature 代替，此属性每次获取都将进行一次拷贝")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Feature Cut => CutReadOnlyFeature.Clone();

        /// <summary>
        /// Paste 只读功能
        /// </summary>
        [Obsolete("请使用只读版本 PasteReadOnlyFeature 代替，此属性每次获取都将进行一次拷贝")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Feature Paste => PasteReadOnlyFeature.Clone();

        /// <summary>
        /// ArrangingType 只读功能
        /// </summary>
        [Obsolete("请使用只读版本 ArrangingTypeReadOnlyFeature 代替，此属性每次获取都将进行一次拷贝")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Feature ArrangingType => ArrangingTypeReadOnlyFeature.Clone();
        
        /// <summary>
        /// SetDirection 只读功能
        /// </summary>
        [Obsolete("请使用只读版本 SetDirectionReadOnlyFeature 代替，此属性每次获取都将进行一次拷贝")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Feature SetDirection => SetDirectionReadOnlyFeature.Clone();

        /// <summary>
        /// EditText 只读功能
        /// </summary>
        public static readonly SingleFeature EditTextReadOnlyFeature = new ("EditChars");

        /// <summary>
        /// Select 只读功能
        /// </summary>
        public static readonly SingleFeature SelectReadOnlyFeature = new ("Select");

        /// <summary>
        /// DragText 只读功能
        /// </summary>
        public static readonly SingleFeature DragTextReadOnlyFeature = new ("DragText");

        /// <summary>
        /// CaretAnimation 只读功能
        /// </summary>
        public static readonly SingleFeature CaretAnimationReadOnlyFeature = new ("CaretAnimation");

        /// <summary>
        /// Caret 只读功能
        /// </summary>
        public static readonly SingleFeature CaretReadOnlyFeature = new ("MoveCaret");

        /// <summary>
        /// ChangeHyperlink 只读功能
        /// </summary>
        public static readonly SingleFeature ChangeHyperlinkReadOnlyFeature = new ("ChangeHyperlink");

        /// <summary>
        /// ContextMenuOpenHyperlink 只读功能
        /// </summary>
        public static readonly SingleFeature ContextMenuOpenHyperlinkReadOnlyFeature =
            new ("ContextMenuOpenHyperlink");

        /// <summary>
        /// HyperlinkMouseHot 只读功能
        /// </summary>
        public static readonly SingleFeature HyperlinkMouseHotReadOnlyFeature =
            new ("HyperlinkMouseHot");

        /// <summary>
        /// Copy 只读功能
        /// </summary>
        public static readonly SingleFeature CopyReadOnlyFeature = new ("Copy");

        /// <summary>
        /// Cut 只读功能
        /// </summary>
        public static readonly SingleFeature CutReadOnlyFeature = new ("Cut");

        /// <summary>
        /// Paste 只读功能
        /// </summary>
        public static readonly SingleFeature PasteReadOnlyFeature = new ("Paste");

        /// <summary>
        /// ArrangingType 只读功能
        /// </summary>
        public static readonly SingleFeature ArrangingTypeReadOnlyFeature = new ("SetTextArrangingType");

        /// <summary>
        /// AlignVertical 只读环境
        /// </summary>
        public static readonly ReadOnlyFeature AlignVerticalReadOnlyFeature = new (
            AlignTopReadOnlyFeature,
            AlignVerticalCenterReadOnlyFeature,
            AlignBottomReadOnlyFeature
        );

        /// <summary>
        /// SetStyle 只读环境
        /// </summary>
        public static readonly ReadOnlyFeature SetStyleReadOnlyFeature = new (
            new ReadOnlyFeature[]
            {
                AlignVerticalReadOnlyFeature,
            },
            IncreaseFontSizeReadOnlyFeature,
            DecreaseFontSizeReadOnlyFeature,
            SetFontSizeReadOnlyFeature,
            SetFontNameReadOnlyFeature,
            SetForegroundReadOnlyFeature,
            SetTextEffectsReadOnlyFeature,
            ToggleUnderlineReadOnlyFeature,
            ToggleStrikethrough,
            ToggleBoldReadOnlyFeature,
            ToggleItalicReadOnlyFeature,
            SetFontSubscriptReadOnlyFeature,
            SetFontSuperscriptReadOnlyFeature,
            ApplyFormatPainterReadOnlyFeature,
            SetLineSpacingStrategyReadOnlyFeature,
            SetDirectionReadOnlyFeature,
            SetMarkerReadOnlyFeature,
            SetLineSpaceReadOnlyFeature,
            DecreaseIndentationReadOnlyFeature,
            IncreaseIndentationReadOnlyFeature,
            AlignLeftReadOnlyFeature,
            AlignCenterReadOnlyFeature,
            AlignRightReadOnlyFeature,
            AlignJustifyReadOnlyFeature,
            ResetReadOnlyFeature,
            SetParagraphSpaceBeforeReadOnlyFeature,
            SetParagraphSpaceAfterReadOnlyFeature
        );

        /// <summary>
        /// CCP 只读环境
        /// </summary>
        public static readonly ReadOnlyFeature CcpReadOnlyFeature = new (
            CopyReadOnlyFeature,
            CutReadOnlyFeature,
            PasteReadOnlyFeature
        );

        /// <summary>
        /// Edit 只读环境
        /// </summary>
        public static readonly ReadOnlyFeature EditReadOnlyFeature = new (
            EditTextReadOnlyFeature,
            DragTextReadOnlyFeature,
            CaretAnimationReadOnlyFeature,
            CaretReadOnlyFeature,
            SelectReadOnlyFeature
        );

        /// <summary>
        /// Hyperlink 只读环境
        /// </summary>
        public static readonly ReadOnlyFeature HyperlinkReadOnlyFeature = new (
            ChangeHyperlinkReadOnlyFeature,
            HyperlinkMouseHotReadOnlyFeature,
            ContextMenuOpenHyperlinkReadOnlyFeature
        );

        /// <summary>
        /// 全集环境
        /// </summary>
        public static readonly ReadOnlyFeature FullReadOnlyFeature = new (
            SetStyleReadOnlyFeature,
            CcpReadOnlyFeature,
            EditReadOnlyFeature,
            HyperlinkReadOnlyFeature,
            ArrangingTypeReadOnlyFeature
        );
    }
}
