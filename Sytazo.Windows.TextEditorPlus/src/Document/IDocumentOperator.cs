using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Sytazo.Windows.TextEditorPlus.Api;
using Sytazo.Windows.TextEditorPlus.Utils;

namespace Sytazo.Windows.TextEditorPlus.Document
{
    /// <summary>
    /// 文档文本操作接口
    /// </summary>
    internal interface IDocumentOperator
    {
        /// <summary>
        /// 设置字体大小
        /// </summary>
        /// <param name="fontSize">字体大小</param>
        void SetFontSize(double fontSize);

        /// <summary>
        /// 设置字体
        /// </summary>
        /// <param name="fontFamily">字体类型</param>
        [Obsolete("为了有更好的字体回退策略，请使用 SetFontName 替代。", true)]
        void SetFontFamily(FontFamily fontFamily);

        /// <summary>
        /// 设置字体名称
        /// </summary>
        void SetFontName(FontName fontName);

        /// <summary>
        /// 设置字体颜色
        /// </summary>
        void SetForeground(Brush foreground);

        /// <summary>
        /// 字体逐渐变大
        /// </summary>
        void IncreaseFontSize();

        /// <summary>
        /// 字符逐渐变小
        /// </summary>
        void DecreaseFontSize();

        /// <summary>
        /// 设置段间距
        /// </summary>
        /// <param name="value">间距</param>
        void SetParagraphSpaceBefore(double value);

        /// <summary>
        /// 设置段后距
        /// </summary>
        /// <param name="value">间距</param>
        void SetParagraphSpaceAfter(double value);

        /// <summary>
        /// 设置文本的排列方向
        /// </summary>
        /// <param name="arrangingType">排列方向</param>
        void SetTextArrangingType(ArrangingType arrangingType);

        /// <summary>
        /// 设置文本的特效
        /// </summary>
        /// <param name="effectArgs">效果集合</param>
        [Obsolete("请使用 ToggleTextEffects 代替，这个方法说的是设置特效，实际逻辑是开启或关闭特效")]
        void SetTextEffects(EffectArgsCollection effectArgs);

        /// <summary>
        /// Turns each effect in the collection on or off. It replaces the obsolete SetTextEffects.
        /// </summary>
        void ToggleTextEffects(EffectArgsCollection effectArgs);

        /// <summary>
        /// 切换文字下划线格式，如果没有则增加，如果有则去掉
        /// 为了兼容之前 TextDecorationCollection 传入，这里也使用 TextDecorationCollection
        /// </summary>
        /// <param name="textDecoration">下划线</param>
        [Obsolete("此方法因为不能知道参数应该传入什么值，请使用 ToggleUnderline() 代替，如需要直接设置特殊装饰请使用 SetUnderline 方法直接代替")]
        void ToggleUnderline(TextDecorationCollection textDecoration);

        /// <summary>
        /// 切换文字下划线格式，如果没有则增加，如果有则去掉
        /// </summary>
        void ToggleUnderline();

        /// <summary>
        /// Overload that takes the selection to toggle explicitly.
        /// </summary>
        void ToggleUnderline(ISelection selection);

        /// <summary>
        /// Sets the given decoration directly instead of toggling. The obsolete ToggleUnderline
        /// overload points callers here for special decorations.
        /// </summary>
        void SetUnderline(TextDecorationCollection textDecoration);


        /// <summary>
        /// 切换文本删除线效果
        /// </summary>
        void ToggleStrikethrough(ISelection selection = null);

        /// <summary>
        /// Overload that takes a segment instead of a selection.
        /// </summary>
        void ToggleStrikethrough(ISegment segment);

        /// <summary>
        /// 设置字体粗细
        /// </summary>
        /// <param name="fontWeight">加粗效果</param>
        [Obsolete("此方法名是开启或关闭文本加粗，实际作用是设置文本加粗，实现和命名不同，请使用 SetFontWeight 替换")]
        void ToggleBold(FontWeight fontWeight);

        /// <summary>
        /// Sets the given weight as is. It replaces ToggleBold, which set rather than toggled
        /// despite its name.
        /// </summary>
        void SetFontWeight(FontWeight fontWeight);

        /// <summary>
        /// 设置字体样式
        /// </summary>
        /// <param name="fontStyle">字体样式</param>
        [Obsolete("此方法名是开启或关闭文本斜体但实际作为是设置字体样式，实现和命名不同，请使用 SetFontStyle 代替")]
        void ToggleItalic(FontStyle fontStyle);

        /// <summary>
        /// Sets the given style as is. It replaces ToggleItalic, which set rather than toggled
        /// despite its name.
        /// </summary>
        void SetFontStyle(FontStyle fontStyle);

        /// <summary>
        /// 更改下标和上标
        /// </summary>
        /// <param name="fontVariants">合并上下标</param>
        [Obsolete("此方法名是开启或关闭文本的下标，但实际上是设置文本的上标和下标在相同的方法，实现和命名不同，请使用 SetFontVariants 代替")]
        void ToggleSubscript(FontVariants fontVariants);

        /// <summary>
        /// 更改下标和上标
        /// </summary>
        /// <param name="fontVariants">合并上下标</param>
        [Obsolete("此方法名是开启或关闭文本的上标，但实际上是设置文本的上标和下标在相同的方法，实现和命名不同，请使用 SetFontVariants 代替")]
        void ToggleSuperscript(FontVariants fontVariants);

        /// <summary>
        /// Superscript and subscript both go through this one FontVariants value. It replaces
        /// ToggleSubscript and ToggleSuperscript.
        /// </summary>
        void SetFontVariants(FontVariants fontVariants);

        /// <summary>
        /// 应用格式刷选中文本的属性
        /// </summary>
        /// <param name="formaTextEditorProperty">格式刷的属性</param>
        void ApplyFormatPainter(TextEditorProperty formaTextEditorProperty);

        /// <summary>
        /// 设置标记符号
        /// </summary>
        /// <param name="markerStyle">标记符号枚举</param>
        void SetMarker(MarkerStyle markerStyle);

        /// <summary>
        /// 设置行间距
        /// </summary>
        /// <param name="lineSpace">大于0，否则设置无效</param>
        void SetLineSpace(double lineSpace);

        /// <summary>
        /// 减少缩进
        /// </summary>
        void DecreaseIndentation();

        /// <summary>
        /// 增加缩进
        /// </summary>
        void IncreaseIndentation();

        /// <summary>
        /// 左对齐
        /// </summary>
        void AlignLeft();

        /// <summary>
        /// 居中对齐
        /// </summary>
        void AlignCenter();

        /// <summary>
        /// 右对齐
        /// </summary>
        void AlignRight();

        /// <summary>
        /// 两端对齐
        /// </summary>
        void AlignJustify();

        /// <summary>
        /// 顶部对齐
        /// </summary>
        void AlignTop();

        /// <summary>
        /// 垂直居中对齐
        /// </summary>
        void AlignVerticalCenter();

        /// <summary>
        /// 底部对齐
        /// </summary>
        void AlignBottom();

        /// <summary>
        /// 重置换了部分属性会根据情况决定要不要触发的触发器
        /// </summary>
        void Reset();

        /// <summary>
        /// 选择一个选区
        /// 不会修改NeedUpdateSelectedProperty
        /// 基本上就是精确的 SelectSegment
        /// </summary>
        /// <param name="selection">指定的选区</param>
        void Select(ISelection selection);

        /// <summary>
        /// 移动插入符的偏移位置
        /// </summary>
        /// <param name="newOffset">新的插入符偏移</param>
        void MoveCaret(CaretOffset newOffset);

        /// <summary>
        /// 修改超链接信息
        /// </summary>
        /// <param name="hyperlink">超链接</param>
        void ChangeHyperlink(string hyperlink);

        /// <summary>
        /// Takes the segment and a list of char objects in a single call.
        /// </summary>
        void EditChars(ISegment segment, List<ICharObject> charObjects);

        /// <summary>
        /// 如果有选择则按选择的调整，如果没有选择就按照光标的位置调整
        /// </summary>
        void SetDirection(FlowDirection value);
    }
}
