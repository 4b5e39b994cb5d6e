/*
 * Holds one computed decoration for a line: the decoration itself, the rectangle it covers and the
 * brush to paint it with, filled in by the underline generator.
 */
using Sytazo.Windows.TextEditorPlus.Document;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Windows.TextEditorPlus.Render {
    internal class AttachedDecorationData {
        /// <summary>
        /// 额外的装饰属性
        /// </summary>
        public TextEditorDecoration TextEditorDecoration { get; set; }
        /// <summary>
        /// 大小尺寸
        /// </summary>
        public Rect Bounds { get; set; }
        /// <summary>
        /// 画笔
        /// </summary>
        public Brush Foreground { get; set; }
    }
}
