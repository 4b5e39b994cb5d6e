using System.Collections.Generic;

namespace Sytazo.Windows.TextEditorPlus.Render {
    /// <summary>
    /// 每行渲染相关数据
    /// </summary>
    internal class LineRenderData {
        /// <summary>
        /// 其中的字符视觉效果
        /// </summary>
        internal List<ICharVisual> CharVisuals { get; set; } = new List<ICharVisual>();
        /// <summary>
        /// 字符视觉效果的数量
        /// </summary>
        public int CharVisualsCount => CharVisuals.Count;
        /// <summary>
        /// 下划线信息
        /// </summary>
        internal List<UnderlineRenderData> Underlines { get; set; } = new List<UnderlineRenderData>();
        /// <summary>
        /// 附加装饰数据
        /// </summary>
        internal List<AttachedDecorationData> AttachedDecorationDataList { get; set; } = new List<AttachedDecorationData>();
        /// <summary>
        /// 控件视图效果
        /// </summary>
        internal List<UiElementCharVisual> EffectCharVisuals { get; set; } = new List<UiElementCharVisual>();
        /// <summary>
        /// 相同属性索引
        /// </summary>
        internal List<List<int>> SamePropIndexes { get; set; } = new List<List<int>>();
        /// <summary>
        /// 行高
        /// </summary>
        internal double Height { get; set; }
        /// <summary>
        /// 高度轮廓
        /// </summary>
        public double OutlineHeight { get; set; }
        /// <summary>
        /// 线头
        /// </summary>
        public double Top { get; set; }
        /// <summary>
        /// 线尾
        /// </summary>
        public double Bottom { get; set; }
        /// <summary>
        /// 轮廓线头
        /// </summary>
        public double OutlineTop { get; set; }
        /// <summary>
        /// 轮廓线尾
        /// </summary>
        public double OutlineBottom { get; set; }
        /// <summary>
        /// 行宽
        /// </summary>
        internal double Width { get; set; }
        /// <summary>
        /// 文本宽度
        /// </summary>
        internal double TextWidth { get; set; }
    }
}
