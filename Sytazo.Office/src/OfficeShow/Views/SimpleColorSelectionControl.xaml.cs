/*
 * Presents colour radio buttons taken from the direct children of the control's content panel. The
 * chosen colour is exposed as SelectedColor, which binds two-way by default and raises a bubbling
 * SelectedColorChanged event. Checking a button parses its Background into SelectedColor. Any
 * change to SelectedColor, from a button or a binding, checks the button whose background text
 * matches the new colour.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Sytazo.Office.OfficeShow.Views
{
    /// <summary>
    /// SimpleColorSelectionControl.xaml 的交互逻辑
    /// </summary>
    public partial class SimpleColorSelectionControl : UserControl
    {
        public static readonly RoutedEvent SelectedColorChangedEvent = EventManager.RegisterRoutedEvent("SelectedColorChanged",
            RoutingStrategy.Bubble, typeof (RoutedPropertyChangedEventHandler<Color>), typeof (SimpleColorSelectionControl));

        public static readonly DependencyProperty SelectedColorProperty =
            DependencyProperty.Register("SelectedColor", typeof (Color), typeof (SimpleColorSelectionControl),
                new FrameworkPropertyMetadata(default(Color), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnColorChanged));

        public Color SelectedColor
        {
            get { return (Color) GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        private static void OnColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = d as SimpleColorSelectionControl;
            if (ctrl == null)
            {
                return;
            }
            // The buttons are synced before the event is raised, so handlers already see the
            // matching button checked; a colour with no matching button leaves the current check
            // unchanged.
            ctrl.SelectColor();
            ctrl.RaiseEvent(new RoutedPropertyChangedEventArgs<Color>((Color) e.OldValue, (Color) e.NewValue)
            {
                RoutedEvent = SelectedColorChangedEvent
            });
        }

        public event RoutedPropertyChangedEventHandler<Color> SelectedColorChanged
        {
            add { AddHandler(SelectedColorChangedEvent, value); }
            remove { RemoveHandler(SelectedColorChangedEvent, value); }
        }

        public SimpleColorSelectionControl()
        {
            InitializeComponent();
            var panel = Content as Panel;
            if (panel != null)
            {
                // Only RadioButtons placed directly in the content panel are wired; if the content
                // is not a Panel, no button is wired.
                foreach (var button in panel.Children.OfType<RadioButton>())
                {
                    button.Checked += ColorBtn_Checked;
                }
            }

            // This changes the value from default(Color), transparent #00000000, to #FF000000, so
            // OnColorChanged runs and checks any button whose background prints as #FF000000.
            SelectedColor = (Color) ColorConverter.ConvertFromString("#000000");
        }

        private void ColorBtn_Checked(object sender, RoutedEventArgs e)
        {
            var radioBtn = sender as RadioButton;
            if (radioBtn != null)
            {
                // The brush's text form is parsed back into a colour; a SolidColorBrush of opaque
                // red prints as #FFFF0000.
                var color = ColorConverter.ConvertFromString(radioBtn.Background.ToString());
                if (color != null)
                {
                    SelectedColor = (Color) color;
                }
            }
        }

        private void SelectColor()
        {
            var panel = Content as Panel;
            if (panel != null)
            {
                var radioButton = panel.Children.OfType<RadioButton>()
                    .FirstOrDefault(x => x.Background.ToString() == SelectedColor.ToString());
                if (radioButton != null)
                {
                    radioButton.IsChecked = true;
                }
            }
        }
    }
}
