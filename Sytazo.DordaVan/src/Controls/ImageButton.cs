/*
 * A WPF button that shows its image through an Image part named PART_Image in its control
 * template. The static constructor registers the Source and Stretch dependency properties and
 * points the default style key at this type, so a theme style has to supply the template. Once the
 * template is applied, the image part is cached and later property changes are copied onto it.
 * Until then, values stay only in the dependency properties.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Sytazo.DordaVan.Controls
{
    [TemplatePart(Name = ImageButton.TemplateChildImageName, Type = typeof(System.Windows.Controls.Image))]
    public class ImageButton : Button
    {
        /// <summary>
        /// Must match the x:Name of the Image in the control template; if the template lacks it,
        /// this class never sets an image.
        /// </summary>
        private const string TemplateChildImageName = "PART_Image";

        public static readonly DependencyProperty SourceProperty;

        public static readonly DependencyProperty StretchProperty;

        /// <summary>
        /// Null until OnApplyTemplate finds an Image part; both update helpers do nothing while it
        /// is null.
        /// </summary>
        private System.Windows.Controls.Image _templateImage;

        [Description("获取或设置按钮平常情况下的 ImageSource (如 BitmapSource 或 DrawingImage)。")]
        [Category("Common")]
        [BindableAttribute(true, BindingDirection.OneWay)]
        public ImageSource Source
        {
            get
            {
                return (System.Windows.Media.ImageSource)base.GetValue(ImageButton.SourceProperty);
            }
            set
            {
                base.SetValue(ImageButton.SourceProperty, value);
            }
        }

        [Description("设置一个值，该值描述如何调整按钮贴图大小以使其填充占据所分配的空间。")]
        [DefaultValue(Stretch.Uniform)]
        [Category("Common")]
        [BindableAttribute(true, BindingDirection.OneWay)]
        public Stretch Stretch
        {
            get
            {
                return (Stretch)base.GetValue(ImageButton.StretchProperty);
            }
            set
            {
                base.SetValue(ImageButton.StretchProperty, value);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The as-cast gives null when the part is missing or is not an Image, and the early
            // return then leaves the previously cached part in place.
            System.Windows.Controls.Image image = base.GetTemplateChild(ImageButton.TemplateChildImageName) as System.Windows.Controls.Image;
            if (image == null)
            {
                return;
            }
            this._templateImage = image;
            // Copies the current Source into the new part, because changes made before the
            // template existed had nowhere to go.
            this.UpdateTemplateImageSource();
        }

        static ImageButton()
        {
            ImageButton.SourceProperty = DependencyProperty.Register("Source", typeof(ImageSource), typeof(ImageButton), new PropertyMetadata(null));
            // The Uniform default here agrees with the DefaultValue attribute on the Stretch
            // property.
            ImageButton.StretchProperty = DependencyProperty.Register("Stretch", typeof(Stretch), typeof(ImageButton), new PropertyMetadata(Stretch.Uniform));
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageButton), new FrameworkPropertyMetadata(typeof(ImageButton)));
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Besides Source, changes to the enabled, mouse-over, stylus-over and pressed states
            // also reassign Source to the part. The return means such a change never reaches the
            // Stretch branch.
            if (e.Property == ImageButton.SourceProperty 
                || e.Property == System.Windows.Controls.Control.IsEnabledProperty
                || e.Property == UIElement.IsMouseOverProperty
                || e.Property == UIElement.IsStylusOverProperty
                || e.Property == System.Windows.Controls.Primitives.ButtonBase.IsPressedProperty)
            {
                this.UpdateTemplateImageSource();
                return;
            }
            if (e.Property == ImageButton.StretchProperty)
            {
                this.SetTemplateImageStretch(this.Stretch);
            }
        }

        private void UpdateTemplateImageSource()
        {
            if (this._templateImage == null)
            {
                return;
            }
            // A null Source clears the displayed image.
            this._templateImage.Source = this.Source;
        }

        private void SetTemplateImageStretch(Stretch stretch)
        {
            if (this._templateImage != null)
            {
                this._templateImage.Stretch = stretch;
            }
        }

    }
}
