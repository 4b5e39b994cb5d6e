using System.Collections.Generic;

namespace Sytazo.Windows.TextEditorPlus.Render {
    /// <summary>
    /// 段落布局数据
    /// </summary>
    internal class ParagraphLayoutData {
        /// <summary>
        /// 段落布局数据的y坐标
        /// </summary>
        internal double VisualTop { get; set; }
        /// <summary>
        /// 首行文本符号
        /// </summary>
        internal UiElementCharVisual MarkerVisual { get; set; }
        /// <summary>
        /// 文本内容
        /// </summary>
        internal List<LineVisualBase> Lines { get; set; }
        /// <summary>
        /// 布局前间距
        /// </summary>
        internal double ParagraphBefore { get; set; }
        /// <summary>
        /// 布局后间距
        /// </summary>
        internal double ParagraphAfter { get; set; }
    }
}
