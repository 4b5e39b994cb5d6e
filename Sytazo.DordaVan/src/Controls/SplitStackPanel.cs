/*
 * After the panel initializes, a one-pixel vertical Border is inserted after each ToggleButton
 * child that has a following ToggleButton, separating adjacent pairs. Each divider is recolored
 * whenever either of its two buttons is checked or unchecked: CheckedBorderBrush if either is
 * checked, otherwise NormalBorderBrush. Dividers are built only once, in the Initialized handler,
 * so ToggleButtons added afterwards get none.
 */
using Sytazo.Windows.Media;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Sytazo.DordaVan.Controls;

/// <summary>
/// 元素分割的容器
/// </summary>
public class SplitStackPanel : StackPanel
{
    /// <summary>
    /// 非选中状态下边框的画笔。
    /// </summary>
    public Brush NormalBorderBrush
    {
        get { return (Brush)GetValue(NormalBorderBrushProperty); }
        set { SetValue(NormalBorderBrushProperty, value); }
    }

    /// <summary>
    /// 选中状态下边框的画笔。
    /// </summary>
    public Brush CheckedBorderBrush
    {
        get { return (Brush)GetValue(CheckedBorderBrushProperty); }
        set { SetValue(CheckedBorderBrushProperty, value); }
    }

    /// <summary>
    /// 非选中状态下边框的画笔属性依赖。
    /// </summary>
    public static readonly DependencyProperty NormalBorderBrushProperty =
        DependencyProperty.Register("NormalBorderBrush", typeof(Brush), typeof(SplitStackPanel), new PropertyMetadata(BrushCreator.GetOrCreate("#FFDDDDDD")));

    /// <summary>
    /// 选中状态下边框的画笔属性依赖。
    /// </summary>
    public static readonly DependencyProperty CheckedBorderBrushProperty =
        DependencyProperty.Register("CheckedBorderBrush", typeof(Brush), typeof(SplitStackPanel), new PropertyMetadata(null));


    /// <summary>
    /// 初始化 <see cref="SplitStackPanel"/> 实例。
    /// </summary>
    public SplitStackPanel()
    {
        Initialized += SplitStackPanel_Initialized;
    }

    private void SplitStackPanel_Initialized(object sender, System.EventArgs e)
    {
        var buttons = Children.OfType<ToggleButton>().ToList();

        // The last button has no next neighbour, so it is skipped; with no buttons, Take(-1)
        // yields nothing.
        foreach (var button in buttons.Take(buttons.Count - 1))
        {
            var index = buttons.IndexOf(button);
            var nextButton = buttons[index + 1];

            var border = new Border
            {
                BorderThickness = new Thickness(1, 0, 0, 0),
                BorderBrush = NormalBorderBrush,
                Width = 1,
                SnapsToDevicePixels = true,
                Focusable = false
            };

            // Sets the starting colour before any toggle event fires.
            SetBorderBrush(button, nextButton, border);

            button.Checked += (s, e) => SetBorderBrush(button, nextButton, border);
            button.Unchecked += (s, e) => SetBorderBrush(button, nextButton, border);
            nextButton.Checked += (s, e) => SetBorderBrush(button, nextButton, border);
            nextButton.Unchecked += (s, e) => SetBorderBrush(button, nextButton, border);

            // The index is looked up in Children rather than the button list because other
            // children may sit between buttons and earlier insertions have shifted positions.
            var i = Children.IndexOf(button);
            Children.Insert(i + 1, border);
        }
    }

    private void SetBorderBrush(ToggleButton button1, ToggleButton button2, Border border)
    {
        // IsChecked is nullable; an indeterminate (null) state counts as unchecked.
        if (button1.IsChecked == true || button2.IsChecked == true)
        {
            // CheckedBorderBrush defaults to null, so the divider draws nothing unless a brush is
            // set.
            border.BorderBrush = CheckedBorderBrush;
        }
        else
        {
            border.BorderBrush = NormalBorderBrush;
        }
    }
}
