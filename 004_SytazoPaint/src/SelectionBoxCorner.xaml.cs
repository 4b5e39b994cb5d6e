/*
 * Content control for a selection box corner whose scale transform is enlarged while a stylus
 * device is current. Sizing runs on Loaded and again whenever AutoSizeForTouch changes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Sytazo.Paint
{
    public partial class SelectionBoxCorner : ContentControl
    {
        public static readonly DependencyProperty AutoSizeForTouchProperty = DependencyProperty.Register(
            "AutoSizeForTouch", typeof(bool), typeof(SelectionBoxCorner),
            new PropertyMetadata(true, AutoSizeForTouchChanged));

        static SelectionBoxCorner()
        {
            // Makes the theme style keyed by this type apply instead of ContentControl's style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SelectionBoxCorner),
                new FrameworkPropertyMetadata(typeof(SelectionBoxCorner)));
        }

        public SelectionBoxCorner()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e) => SizeForTouch();

        private void SizeForTouch()
        {
            // The factor is 1.533 only when AutoSizeForTouch is true and
            // Stylus.CurrentStylusDevice is non-null at that moment; otherwise it is 1.0. Setting
            // the property to false therefore restores normal size.
            double size = AutoSizeForTouch && Stylus.CurrentStylusDevice != null ? 1.533 : 1.0;
            TouchGlobalScaleTransform.ScaleX = size;
            TouchGlobalScaleTransform.ScaleY = size;
        }

        public bool AutoSizeForTouch
        {
            get => (bool)GetValue(AutoSizeForTouchProperty);
            set => SetValue(AutoSizeForTouchProperty, value);
        }

        private static void AutoSizeForTouchChanged(DependencyObject d, DependencyPropertyChangedEventArgs o)
        {
            ((SelectionBoxCorner)d).SizeForTouch();
        }
    }
}
