/*
 * A Button whose look comes from a template built in code once, in the static constructor. A
 * Border takes the button's Background and Padding and holds a Grid in which the content sits
 * centred over the Source image.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Sytazo.Windows.Controls
{
    /// <summary>
    /// A button that shows a picture (Source) under its content, on its Background.
    /// </summary>
    public class ImageButton : Button
    {
        /// <summary>
        /// Null by default, leaving the image empty.
        /// </summary>
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(ImageSource), typeof(ImageButton), new PropertyMetadata(null));

        static ImageButton()
        {
            var image = new FrameworkElementFactory(typeof(Image));
            // TemplatedParent bindings read their values from the button the template is applied
            // to.
            image.SetBinding(Image.SourceProperty, new Binding("Source") { RelativeSource = RelativeSource.TemplatedParent });
            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            content.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetBinding(Border.BackgroundProperty, new Binding("Background") { RelativeSource = RelativeSource.TemplatedParent });
            border.SetBinding(Border.PaddingProperty, new Binding("Padding") { RelativeSource = RelativeSource.TemplatedParent });
            var grid = new FrameworkElementFactory(typeof(Grid));
            // Grid children added later draw on top, so the image goes in first and the content
            // sits above it.
            grid.AppendChild(image);
            grid.AppendChild(content);
            border.AppendChild(grid);
            // No theme holds a style for this class, so the template below is the one it shows.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageButton), new FrameworkPropertyMetadata(typeof(ImageButton)));
            // As the default value of Template, this applies to every ImageButton unless a style
            // or a local value sets another.
            TemplateProperty.OverrideMetadata(typeof(ImageButton),
                new FrameworkPropertyMetadata(new ControlTemplate(typeof(ImageButton)) { VisualTree = border }));
        }

        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }
    }
}
