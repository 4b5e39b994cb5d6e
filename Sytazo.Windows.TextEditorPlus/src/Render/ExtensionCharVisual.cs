using System.Windows;

namespace Sytazo.Windows.TextEditorPlus.Render
{
    /// <summary>
    ///     Extension char for visual.
    ///     扩展字符的视图
    /// </summary>
    internal class ExtensionCharVisual : ICharVisual
    {
        /// <summary>
        /// UI容器
        /// </summary>
        internal UIElement View { get; set; }

        /// <summary>
        /// 边界范围
        /// </summary>
        public Rect Bounds { get; set; }

        /// <summary>
        /// 流方向
        /// </summary>
        public CharFlowDirection Direction { get; }

        /// <summary>
        /// 实际流方向
        /// </summary>
        public FlowDirection ActualDirection { get; set; }

        /// <summary>
        /// 中心点
        /// </summary>
        internal Point LogicalCenter { get; set; }

        /// <summary>
        /// Used for vertical layouts to mark whether the hosted view needs rotating.
        /// </summary>
        internal bool IsNeedRotationUnderVertical { get; set; }

        /// <summary>
        /// Whether the hosted view takes part in hit testing.
        /// </summary>
        internal bool IsHitTestVisible { get; set; }
    }
}
