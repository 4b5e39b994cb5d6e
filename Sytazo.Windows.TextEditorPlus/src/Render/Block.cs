using System.Collections.Generic;
using System.Windows;

namespace Sytazo.Windows.TextEditorPlus.Render
{
    /// <summary>
    /// 行内同一方向的连续字符块
    /// </summary>
    internal class Block
    {
        /// <summary>
        /// 块的范围
        /// </summary>
        internal Rect Bounds { get; set; }

        /// <summary>
        /// 块中的字符视觉
        /// </summary>
        internal List<ICharVisual> CharVisuals { get; set; } = new List<ICharVisual>();

        /// <summary>
        /// 块的方向
        /// </summary>
        internal FlowDirection Direction { get; set; }
    }
}
