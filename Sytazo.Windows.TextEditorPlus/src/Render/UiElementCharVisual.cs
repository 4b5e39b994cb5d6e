/*
 * A character visual that stands for a hosted WPF UIElement in a line, carrying the element, its
 * layout rectangle and its actual flow direction. Direction stays fixed at LeftToRight whatever
 * ActualDirection is set to.
 */
using System.Windows;

namespace Sytazo.Windows.TextEditorPlus.Render {
    /// <summary>
    /// UI元素字符视觉效果
    /// </summary>
    internal class UiElementCharVisual : ICharVisual {
        private readonly CharFlowDirection direction = CharFlowDirection.LeftToRight;
        private UIElement charView;
        private Rect bounds;
        private FlowDirection actualDirection;
        internal UIElement CharView {
            get => charView;
            set => charView = value;
        }
        public Rect Bounds {
            get => bounds;
            set => bounds = value;
        }
        public CharFlowDirection Direction => direction;
        public FlowDirection ActualDirection {
            get => actualDirection;
            set => actualDirection = value;
        }
    }
}
