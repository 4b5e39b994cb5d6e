/*
 * Draws a TextPlaceholder over a text element in its adorner layer, styled and sized like the
 * element's own editor so the hint looks like real text. The placeholder sits in a Grid, the
 * adorner's only visual child, which is arranged over the whole adorned area. Styling is copied at
 * construction, on Loaded, and after each RenderCompleted of the element's editor while the
 * adorner is loaded. A one-way binding makes the adorner's visibility follow the element's. The
 * adorner is excluded from hit testing, so input goes to the element.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using Sytazo.Paint.Framework.Controls.Texts;

namespace Sytazo.Paint
{
    public class TextPlaceholderAdorner : Adorner
    {
        readonly VisualCollection _visuals;
        readonly Grid _grid;

        public TextPlaceholderAdorner(Features.Elements.Texts.TextElement textElement,
                                      TextPlaceholder textPlaceholder)
            : base(textElement)
        {
            _grid = new Grid();
            _visuals = new VisualCollection(this);
            // Kept in a variable so that Unloaded removes the same delegate instance that Loaded
            // added.
            RoutedEventHandler eventHandler = (s, e) => SetTextProperty(textElement.TextEditor, textPlaceholder.TextEditor);

            Loaded += (s, e) =>
            {
                SetTextProperty(textElement.TextEditor, textPlaceholder.TextEditor);
                textElement.TextEditor.RenderCompleted += eventHandler;
            };

            Unloaded += (s, e) =>
            {
                textElement.TextEditor.RenderCompleted -= eventHandler;
            };

            var binding = new Binding("Visibility") { Source = textElement, Mode = BindingMode.OneWay };
            SetBinding(VisibilityProperty, binding);

            _grid.Children.Add(textPlaceholder);
            _visuals.Add(_grid);
            IsHitTestVisible = false;

            SetTextProperty(textElement.TextEditor, textPlaceholder.TextEditor);
        }

        // 占位文字属性绑定，修改Textelement的属性去覆盖占位文字属性
        void SetTextProperty(PaintTextEditor source, PaintTextEditor target)
        {
            var property = source.GetTextEditorProperty();
            target.SetTextEditorProperty(property);
            target.Width = source.Width;
            target.Height = source.Height;
        }

        public void UpdateDotBorderVisibility(bool isVisible)
        {
            // First would throw if the grid held no TextPlaceholder; the constructor always adds
            // one.
            _grid.Children.OfType<TextPlaceholder>().First().DottedBorder.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
        }
        public void UpdatePlaceholderTips(string tips)
        {
            _grid.Children.OfType<TextPlaceholder>().First().TextEditor.Text = tips;
        }
        protected override int VisualChildrenCount => _visuals.Count;

        protected override Size ArrangeOverride(Size finalSize)
        {
            _grid.Arrange(new Rect(new Point(0, 0), finalSize));
            return finalSize;
        }

        protected override Visual GetVisualChild(int index)
        {
            return _visuals[index];
        }
    }
}
