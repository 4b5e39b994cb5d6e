namespace Sytazo.Windows.TextEditorPlus.Document.PropertyFeedbackReader
{
    /// <summary>
    /// 属性的反馈读取器
    /// </summary>
    internal interface IPropertyFeedbackReader
    {
        /// <summary>
        /// 获取反馈的属性
        /// </summary>
        /// <param name="textEditor">文本编辑器</param>
        /// <param name="frontOffset">起始位置</param>
        /// <param name="backOffset">终止位置</param>
        /// <param name="feedbackProperty">反馈的属性类</param>
        /// <returns>反馈的属性类</returns>
        FeedbackProperty GetSelectionPropertyToFeedbackProperty(TextEditor textEditor,
            int frontOffset,
            int backOffset,
            FeedbackProperty feedbackProperty);
    }
}
