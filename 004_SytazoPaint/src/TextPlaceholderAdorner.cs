/*
 * Shows a TextPlaceholder as an adorner over a TextElement and manages it through extension
 * methods on Element. The adorner hosts the placeholder in a Grid, binds its own Visibility to the
 * element's, and ignores hit testing. It copies the element editor's formatting and size onto the
 * placeholder's editor at construction, on load, and whenever the element's visual lines change.
 * The extensions find the adorner layer of the slide containing an element, then add, remove,
 * show, hide or return its placeholder adorner; attaching replaces any existing one.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using Sytazo.Paint.Texts;
using Sytazo.Windows.TextEditor;

namespace Sytazo.Paint
{
    #region TextPlaceholderAdorner Class

    public class TextPlaceholderAdorner :
        Adorner
    {
        #region Fields

        /// <summary>
        /// Holds the grid as the single visual child; exposing it through the overrides below makes
        /// the grid render as part of the adorner.
        /// </summary>
        private readonly VisualCollection _visualCollection;

        private readonly Grid _grid;

        #endregion

        #region Constructors

        public TextPlaceholderAdorner(TextElement textElement, TextPlaceholder textPlaceholder)
            : base(textElement)
        {
            _grid = new Grid();

            _visualCollection = new VisualCollection(this);

            // One delegate instance is kept so that Unloaded can unsubscribe the same handler that
            // Loaded added.
            EventHandler eventHandler = (s, e) => SetTextProperty(textElement.TextEditor, textPlaceholder.TextEditor);
            Loaded += (s, e) =>
            {
                SetTextProperty(textElement.TextEditor, textPlaceholder.TextEditor);
                textElement.TextEditor.TextArea.TextView.VisualLinesChanged += eventHandler;
            }; 
            Unloaded += (s, e) => textElement.TextEditor.TextArea.TextView.VisualLinesChanged -= eventHandler;

            var binding = new Binding(nameof(Visibility))
            {
                Source = textElement,
                Mode = BindingMode.OneWay
            };

            SetBinding(VisibilityProperty, binding);

            _grid.Children.Add(textPlaceholder);
            _visualCollection.Add(_grid);

            // Excluded from hit testing, so input reaches the text element beneath instead.
            IsHitTestVisible = false;

            SetTextProperty(textElement.TextEditor, textPlaceholder.TextEditor);
        }

        private void SetTextProperty(TextEditor source, TextEditor target)
        {
            // Run formatting covers the placeholder text and line formatting starts at position 0;
            // both are also set as the current properties of the placeholder editor.
            target.PropertyManager.ApplyProperties(0, target.Text.Length - 1, source.CurrentRunProperty);
            target.PropertyManager.ApplyProperties(0, 0, source.CurrentLineProperty);
            target.PropertyManager.SetCurrentProperty(source.CurrentRunProperty);
            target.PropertyManager.SetCurrentProperty(source.CurrentLineProperty);
            target.TextVerticalAlignment = source.TextVerticalAlignment;
            target.Width = source.Width;
            target.Height = source.Height;

            // Redrawing is skipped before load; the Loaded handler calls this method again anyway.
            if (IsLoaded)
                target.TextArea.TextView.Redraw();
        }

        #endregion

        #region Methods

        public void UpdateDotBorderVisibility(bool isVisible)
        {
            // The grid always contains the placeholder added in the constructor, so First finds
            // it.
            _grid.Children
                .OfType<TextPlaceholder>()
                .First()
                .DottedBorder
                .Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        public void UpdatePlaceholderTips(string tips)
        {
            _grid.Children
                .OfType<TextPlaceholder>()
                .First()
                .TextEditor
                .Text = tips;
        }

        #endregion

        #region Override Members

        protected override int VisualChildrenCount => _visualCollection.Count;

        protected override Size ArrangeOverride(Size finalSize)
        {
            // The grid fills the whole arranged size of the adorner.
            _grid.Arrange(new Rect(new Point(), finalSize));

            return finalSize;
        }

        protected override Visual GetVisualChild(int index)
        {
            return _visualCollection[index];
        }

        #endregion
    }

    #endregion

    #region TextPlaceholderAdornerExtensions Class

    public static class TextPlaceholderAdornerExtensions
    {
        #region Methods

        public static void AttatchPlaceholderAdorner(
            this Element element, TextPlaceholderAdorner adorner)
        {
            // Null elements raise NullReferenceException carrying the parameter name.
            if (element == null)
                throw new NullReferenceException(nameof(element));

            var adornerLayer = GetAdornerLayer(element);

            // Elements that are not on a slide, or slides without an adorner layer, are left
            // unchanged.
            if (adornerLayer == null)
                return;

            var adorners = adornerLayer.GetAdorners(element);

            // Existing placeholder adorners on the element are removed first, so attaching
            // replaces rather than stacks.
            if (adorners != null &&
                adorners.Any() &&
                adorners.OfType<TextPlaceholderAdorner>().Any())
            {
                foreach (var view in adorners.OfType<TextPlaceholderAdorner>())
                {
                    adornerLayer.Remove(view);
                }
            }

            // The new adorner starts collapsed; ShowPlaceholder makes it visible.
            adorner.Visibility = Visibility.Collapsed;
            adornerLayer.Add(adorner);
        }

        public static void RemovePlaceholderAdorner(this Element element)
        {
            if (element == null)
                throw new NullReferenceException(nameof(element));

            var adornerLayer = GetAdornerLayer(element);

            var adorners = adornerLayer?.GetAdorners(element);

            if (adorners != null &&
                adorners.Any() &&
                adorners.OfType<TextPlaceholderAdorner>().Any())
            {
                foreach (var view in adorners.OfType<TextPlaceholderAdorner>())
                {
                    adornerLayer.Remove(view);
                }
            }
        }

        private static AdornerLayer GetAdornerLayer(Element element)
        {
            var slide = Slide.GetSlide(element);

            // The layer is looked up from the containing slide rather than from the element
            // itself.
            return slide == null ? null : AdornerLayer.GetAdornerLayer(slide);
        }

        public static void HidePlaceholder(this Element element)
        {
            if (element == null)
                throw new NullReferenceException(nameof(element));

            var adornerLayer = GetAdornerLayer(element);

            var adorners = adornerLayer?.GetAdorners(element);

            if (adorners == null) return;

            foreach (var view in adorners.OfType<TextPlaceholderAdorner>())
            {
                view.Visibility = Visibility.Collapsed;
            }
        }

        public static void ShowPlaceholder(this Element element)
        {
            if (element == null)
                throw new NullReferenceException(nameof(element));

            var adornerLayer = GetAdornerLayer(element);

            var adorners = adornerLayer?.GetAdorners(element);

            if (adorners == null) return;

            foreach (var view in adorners.OfType<TextPlaceholderAdorner>())
            {
                view.Visibility = Visibility.Visible;
                // Showing also turns the dotted border back on.
                view.UpdateDotBorderVisibility(true);
            }
        }

        public static TextPlaceholderAdorner GetTextPlaceholder(this Element element)
        {
            if (element == null)
                throw new NullReferenceException("textElement");

            var adornerLayer = GetAdornerLayer(element);

            var adorners = adornerLayer?.GetAdorners(element);

            // Returns null when there is no layer or no placeholder adorner; when there are
            // several, returns the first.
            return adorners?.OfType<TextPlaceholderAdorner>().FirstOrDefault();
        }

        #endregion
    }

    #endregion
}
