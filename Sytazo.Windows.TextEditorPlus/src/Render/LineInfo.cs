using Sytazo.Windows.TextEditorPlus.Document;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Sytazo.Windows.TextEditorPlus.Render {
    /// <summary>
    /// 行信息
    /// </summary>
    internal class LineInfo {

        /// <summary>
        /// 其中的字符视觉效果
        /// </summary>
        internal List<ICharVisual> CharVisuals { get; set; } = new List<ICharVisual>();
        /// <summary>
        /// 字符视觉效果的数量
        /// </summary>
        public int CharVisualsCount => CharVisuals.Count;
        /// <summary>
        /// 默认的字符占用尺寸
        /// </summary>
        internal Rect DefaultRunBounds { get; set; }
        /// <summary>
        /// 基线高度
        /// </summary>
        internal double Baseline { get; set; }
        /// <summary>
        /// 渲染行高
        /// </summary>
        internal double RenderLineSpace { get; set; }
        /// <summary>
        /// 行属性
        /// </summary>
        internal LineProperty LineProperty { get; set; } = new LineProperty();
        /// <summary>
        /// 相同属性的索引数组集合
        /// </summary>
        internal List<List<int>> SamePropIndexes { get; set; } = new List<List<int>>();
        /// <summary>
        /// 下划线信息按行存储s
        /// </summary>
        internal Dictionary<int, List<UnderlineRenderData>> UnderLines { get; set; } = new Dictionary<int, List<UnderlineRenderData>>();
        /// <summary>
        /// 行附加装饰
        /// </summary>
        internal List<AttachedDecorationData> AttachedDecorationDataList { get; } = new List<AttachedDecorationData>();
        /// <summary>
        /// 脚本基线
        /// </summary>
        internal Dictionary<int, double> ScriptBaseLines { get; set; } = new Dictionary<int, double>();

        /// <inheritdoc />
        public override string ToString() {
            return string.Join("", CharVisuals);
        }
    }
}
