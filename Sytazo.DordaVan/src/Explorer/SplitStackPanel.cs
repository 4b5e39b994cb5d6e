/*
 * A StackPanel that, once initialized, places a one-pixel Border between each adjacent pair of
 * ToggleButton children and recolours it whenever either neighbour is checked or unchecked.
 * NormalBorderBrush is used while both neighbours are unchecked, and CheckedBorderBrush while
 * either one is checked. The separators are built only once, in the Initialized handler, so
 * buttons added later get none.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Sytazo.Windows.Media;

namespace Sytazo.DordaVan.Explorer
{
    public class SplitStackPanel : StackPanel
    {
        /// <summary>
        /// Defaults to a brush from BrushCreator for a fixed colour string; CheckedBorderBrush has
        /// no default, so it stays null until set.
        /// </summary>
        public static readonly DependencyProperty NormalBorderBrushProperty =
            DependencyProperty.Register(
                "NormalBorderBrush", typeof(Brush), typeof(SplitStackPanel), new PropertyMetadata(BrushCreator.GetOrCreate("#FFDDDDDD")));

        public static readonly DependencyProperty CheckedBorderBrushProperty =
            DependencyProperty.Register(
                "CheckedBorderBrush", typeof(Brush), typeof(SplitStackPanel), new PropertyMetadata(default(Brush)));

        public Brush NormalBorderBrush
        {
            get => (Brush)GetValue(NormalBorderBrushProperty);
            set => SetValue(NormalBorderBrushProperty, value);
        }

        public Brush CheckedBorderBrush
        {
            get => (Brush)GetValue(CheckedBorderBrushProperty);
            set => SetValue(CheckedBorderBrushProperty, value);
        }

        public SplitStackPanel()
        {
            Initialized += SplitStackPanel_Initialized;
        }

        private void SplitStackPanel_Initialized(object sender, EventArgs e)
        {
            // Buttons are paired by their order among the ToggleButton children, so other children
            // between them are skipped; with zero or one button the loop does nothing.
            var buttons = Children.OfType<ToggleButton>().ToList();
            foreach (var button in buttons.Take(buttons.Count - 1))
            {
                // IndexOf searches the list copy, not Children, so the borders inserted below do
                // not shift these indexes.
                var index = buttons.IndexOf(button);
                var nextButton = buttons[index + 1];
                // The brush set here is replaced at once by SetBorderBrush, which picks it from
                // the current checked states.
                var border = new Border
                {
                    BorderThickness = new Thickness(1, 0, 0, 0),
                    BorderBrush = NormalBorderBrush,
                    Width = 1,
                    SnapsToDevicePixels = true,
                    Focusable = false
                };
                SetBorderBrush(button, nextButton, border);
                // All four handlers share the same border, so a change on either neighbour updates
                // it.
                button.Checked += (s, e1) => SetBorderBrush(button, nextButton, border);
                button.Unchecked += (s, e1) => SetBorderBrush(button, nextButton, border);
                nextButton.Checked += (s, e1) => SetBorderBrush(button, nextButton, border);
                nextButton.Unchecked += (s, e1) => SetBorderBrush(button, nextButton, border);
                // The Children index is read fresh on each pass because earlier insertions shift
                // positions; for example, buttons A, B and C end up as A, border, B, border, C.
                var buttonIndex = Children.IndexOf(button);
                Children.Insert(buttonIndex + 1, border);
            }
        }

        private void SetBorderBrush(ToggleButton button1, ToggleButton button2, Border border)
        {
            if (button1.IsChecked == true || button2.IsChecked == true)
            {
                border.BorderBrush = CheckedBorderBrush;
            }
            else
            {
                border.BorderBrush = NormalBorderBrush;
            }
        }
    }
}
