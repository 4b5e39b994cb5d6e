/*
 * Draws an audio level meter as a row or column of squares: one original square supplied by the
 * template, followed by ItemsCount - 1 generated Grid squares inside a UniformGrid template part.
 * OnApplyTemplate first sets the grid's size and adds or removes squares, then colours them from
 * AudioPeak. Later AudioPeak changes repaint through the property callback. Lit squares get
 * TrackBrush and the rest get IndicatorBrush. The original square always counts as the first lit
 * one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace Sytazo.DordaVan.Controls;

/// <summary>
///     <para>音频峰值控件</para>
///     <para>Created time：2023/4/3 16:33:30</para>
/// </summary>
public class AudioPeakBox : Control
{
    private static readonly string PartOriginalItem;
    /// <summary>
    /// Template part name of the UniformGrid that holds the generated squares.
    /// </summary>
    private static readonly string PartItemsHost;

    public static readonly DependencyProperty TrackBrushProperty;
    public static readonly DependencyProperty IndicatorBrushProperty;
    public static readonly DependencyProperty ItemWidthProperty;
    public static readonly DependencyProperty ItemHeightProperty;
    public static readonly DependencyProperty OrientationProperty;
    public static readonly DependencyProperty ItemsCountProperty;
    public static readonly DependencyProperty AudioPeakProperty;

    static AudioPeakBox()
    {
        PartOriginalItem = "PART_OriginalItem";
        PartItemsHost = "PART_UniformGrid";

        TrackBrushProperty = DependencyProperty.Register("TrackBrush", typeof(Brush), typeof(AudioPeakBox),
            new PropertyMetadata(Brushes.Green));

        IndicatorBrushProperty = DependencyProperty.Register("IndicatorBrush", typeof(Brush), typeof(AudioPeakBox),
            new PropertyMetadata(Brushes.LightGray));

        ItemWidthProperty = DependencyProperty.Register("ItemWidth", typeof(double), typeof(AudioPeakBox),
            new PropertyMetadata(3d));

        ItemHeightProperty = DependencyProperty.Register("ItemHeight", typeof(double), typeof(AudioPeakBox),
            new PropertyMetadata(3d));

        OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(AudioPeakBox),
            new PropertyMetadata(Orientation.Horizontal));

        // The validate callback rejects counts below 1, so ItemsCount - 1 in UpdateItemsHost is
        // never negative.
        ItemsCountProperty = DependencyProperty.Register("ItemsCount", typeof(int), typeof(AudioPeakBox),
            new PropertyMetadata(1), ValidateItemsCountValueCallback);

        AudioPeakProperty = DependencyProperty.Register("AudioPeak", typeof(float), typeof(AudioPeakBox),
            new PropertyMetadata(0f, PropertyChangedCallback));

        DefaultStyleKeyProperty.OverrideMetadata(typeof(AudioPeakBox),
            new FrameworkPropertyMetadata(typeof(AudioPeakBox)));
    }

    /// <summary>
    /// Resolved on each access and null until a template with a UniformGrid of that name is
    /// applied.
    /// </summary>
    private UniformGrid ItemsHost => GetTemplateChild(PartItemsHost) as UniformGrid;

    private Grid OriginalItem => GetTemplateChild(PartOriginalItem) as Grid;

    /// <summary>
    ///     峰值画刷
    /// </summary>
    public Brush TrackBrush
    {
        get => (Brush)GetValue(TrackBrushProperty);
        set => SetValue(TrackBrushProperty, value);
    }

    /// <summary>
    ///     背景画刷
    /// </summary>
    public Brush IndicatorBrush
    {
        get => (Brush)GetValue(IndicatorBrushProperty);
        set => SetValue(IndicatorBrushProperty, value);
    }

    /// <summary>
    ///     方格宽度
    /// </summary>
    public double ItemWidth
    {
        get => (double)GetValue(ItemWidthProperty);
        set => SetValue(ItemWidthProperty, value);
    }

    /// <summary>
    ///     方格高度
    /// </summary>
    public double ItemHeight
    {
        get => (double)GetValue(ItemHeightProperty);
        set => SetValue(ItemHeightProperty, value);
    }

    /// <summary>
    ///     方向
    /// </summary>
    public Orientation Orientation
    {
        get => (Orientation)GetValue(OrientationProperty);
        set => SetValue(OrientationProperty, value);
    }

    private static bool ValidateItemsCountValueCallback(object value)
    {
        // Returns false for 0 or less, which makes setting ItemsCount to such a value throw
        // instead of storing it.
        return (int)value > 0;
    }

    /// <summary>
    ///     方格的数量
    /// </summary>
    public int ItemsCount
    {
        get => (int)GetValue(ItemsCountProperty);
        set => SetValue(ItemsCountProperty, value);
    }

    /// <summary>
    ///     当应用模板时调用
    /// </summary>
    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        var itemsHost = ItemsHost;

        // This must run first: UpdateItems reads the Columns or Rows value set here and indexes
        // the children created here.
        UpdateItemsHost(itemsHost);

        UpdateItems(itemsHost, AudioPeak);
    }

    private static void PropertyChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
        if (obj is not AudioPeakBox peakBox)
        {
            return;
        }

        var newValue = (float)e.NewValue;
        var oldValue = (float)e.OldValue;
        // Peaks outside 0..1 are ignored. A change of less than 0.01 from the previous stored
        // value is also skipped, so 0.500 to 0.505 causes no repaint.
        if (newValue is < 0 or > 1 || Math.Abs(newValue - oldValue) < 0.01)
        {
            return;
        }

        peakBox.UpdateItems(peakBox.ItemsHost, newValue);
    }

    /// <summary>
    ///     音频峰值
    /// </summary>
    public float AudioPeak
    {
        get => (float)GetValue(AudioPeakProperty);
        set => SetValue(AudioPeakProperty, value);
    }

    /// <summary>
    /// Resets every generated square to IndicatorBrush, then lights the original square and the
    /// first ceilingSpaceNumber - 1 generated ones. For example, with ItemsCount 10 the row has
    /// Columns 9, so itemsCount is 10. A peak of 0.35 gives 3.5, which truncates to 3: the original
    /// square and generated squares 0 and 1 are lit, for three in total.
    /// </summary>
    private void UpdateItems(UniformGrid itemsHost, float audioPeak)
    {
        if (itemsHost == null)
        {
            return;
        }

        //获取非特殊方格的总数量
        var itemsCount = Orientation == Orientation.Horizontal
            ? itemsHost.Columns + 1
            : itemsHost.Rows + 1;

        //计算占据的方格数量
        var ceilingSpaceNumber = (int)(itemsCount * audioPeak);

        //设置特殊的方格
        ChangeHostItemBrush(itemsHost, itemsCount - 1, IndicatorBrush);

        //设置原始方格的颜色
        if (ceilingSpaceNumber < 1)
        {
            // A peak too small to fill one square, such as 0.05 of 10 (truncated to 0), leaves
            // even the original square unlit.
            ChangeOriginalItemBrush(IndicatorBrush);
            return;
        }

        ChangeOriginalItemBrush(TrackBrush);

        // A count of 1 lights only the original square. A peak of 1 gives itemsCount, which lights
        // the original square and every generated one.
        if (ceilingSpaceNumber > 1)
        {
            ChangeHostItemBrush(itemsHost, ceilingSpaceNumber - 1, TrackBrush);
        }
    }

    private void ChangeOriginalItemBrush(Brush brush)
    {
        // OriginalItem is looked up again on each call.
        OriginalItem.SetCurrentValue(BackgroundProperty, brush);
    }

    /// <summary>
    /// Expects at least count children. UpdateItemsHost creates exactly the number that UpdateItems
    /// passes here.
    /// </summary>
    private void ChangeHostItemBrush(UniformGrid itemsHost, int count, Brush brush)
    {
        var childs = itemsHost.Children;

        for (var i = 0; i < count; i++)
        {
            childs[i].SetCurrentValue(BackgroundProperty, brush);
        }
    }

    private void UpdateItemsHost(UniformGrid itemsHost)
    {
        if (itemsHost == null)
        {
            return;
        }

        // One less than ItemsCount, because the original square lives outside the grid; an
        // ItemsCount of 1 gives 0 generated squares.
        var count = ItemsCount - 1;

        //设置非特殊元素的数量
        if (Orientation == Orientation.Horizontal)
        {
            itemsHost.Columns = count;
        }
        else
        {
            itemsHost.Rows = count;
        }

        //存储数量
        var childrenCount = itemsHost.Children.Count;

        //删除多余元素
        if (childrenCount > count)
        {
            // Drops the surplus squares from the end, keeping the first count squares with their
            // current brushes.
            itemsHost.Children.RemoveRange(count, childrenCount - count);

            return;
        }

        //创建相差的元素
        if (childrenCount >= count)
        {
            return;
        }

        var createCount = count - childrenCount;

        for (var i = 0; i < createCount; i++)
        {
            itemsHost.Children.Add(CreateItem());
        }
    }

    /// <summary>
    /// Builds a generated square whose size along the meter's direction follows ItemWidth or
    /// ItemHeight through a one-way binding, while the other dimension stretches to fill its grid
    /// cell.
    /// </summary>
    private UIElement CreateItem()
    {
        var item = new Grid();

        //添加绑定
        if (Orientation == Orientation.Horizontal)
        {
            //竖着排
            item.HorizontalAlignment = HorizontalAlignment.Stretch;
            item.SetBinding(WidthProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath(nameof(ItemWidth)),
                Mode = BindingMode.OneWay
            });
        }
        else
        {
            //横着排
            item.VerticalAlignment = VerticalAlignment.Stretch;

            item.SetBinding(HeightProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath(nameof(ItemHeight)),
                Mode = BindingMode.OneWay
            });
        }

        // New squares start unlit by following IndicatorBrush. UpdateItems later overrides this
        // per square with SetCurrentValue.
        item.SetBinding(BackgroundProperty, new Binding
        {
            Source = this,
            Path = new PropertyPath(nameof(IndicatorBrush)),
            Mode = BindingMode.OneWay
        });

        return item;
    }
}
