/*
 * Holds a table's look: fill brushes for the header, odd and even rows, the border stroke and dash
 * pattern, and font sizes. Layout code reads the per-row background through GetFillBrushFromRow.
 * GetBorderBrush hides the stroke when the border type is None. Setting BorderType also replaces
 * DashArray, so the two normally change together. ToSaveInfo copies the styling into a
 * TableSkinSaveInfo, converting each brush by an explicit cast.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Sytazo.Paint.Features.Elements.Shapes.Utils;
using Sytazo.Paint.Framework;
using Brush = System.Windows.Media.Brush;

namespace Sytazo.Paint.Table;

public class TableSkin
{
    private Brush fill1;
    private Brush fill2;
    private Brush headerFill;

    private double strokeThickness;
    private double headerFontSize;
    private Brush headerForeground;

    /// <summary>
    /// Starts as Normal, so setting BorderType to Normal before any other value leaves DashArray
    /// unchanged.
    /// </summary>
    private DashStyleType dashStyleType = DashStyleType.Normal;
    private DoubleCollection dashArray = new();
    private Brush stroke = Brushes.Transparent;
    private bool doubleHeader;

    private double headFontSize;
    private double bodyFontSize;
    /// <summary>
    /// Null means no skin type has been set.
    /// </summary>
    private TableSkinType? skinType;

    public Brush GetBorderBrush()
    {
        // The stored Stroke is kept even when the border is hidden, so switching back from None
        // restores it.
        return BorderType == DashStyleType.None ? Brushes.Transparent : Stroke;
    }

    /// <summary>
    ///     表格线颜色
    /// </summary>
    public Brush Stroke
    {
        get => stroke;
        set
        {
            if (stroke != value)
            {
                stroke = value;
            }
        }
    }

    /// <summary>
    ///     内容单元格背景(单数行)
    /// </summary>
    public Brush Fill1
    {
        get => fill1;
        set => fill1 = value;
    }

    /// <summary>
    ///     内容单元格背景(偶数行)
    /// </summary>
    public Brush Fill2
    {
        get => fill2;
        set => fill2 = value;
    }

    /// <summary>
    ///     标题的背景色
    /// </summary>
    public Brush HeaderFill
    {
        get => headerFill;
        set => headerFill = value;
    }

    /// <summary>
    ///     骨架线的宽度
    /// </summary>
    public double StrokeThickness
    {
        get => strokeThickness;
        set => strokeThickness = value;
    }

    /// <summary>
    ///     标题字体大小
    /// </summary>
    public double HeaderFontSize
    {
        get => headerFontSize;
        set => headerFontSize = value;
    }

    /// <summary>
    ///     标题字体颜色
    /// </summary>
    public Brush HeaderForeground
    {
        get => headerForeground;
        set => headerForeground = value;
    }

    /// <summary>
    ///     骨架线样式
    /// </summary>
    public DashStyleType BorderType
    {
        get => dashStyleType;
        set
        {
            if (value != dashStyleType)
            {
                // None and any value not listed below get the Normal dash pattern.
                DoubleCollection dashArray = DashCollection.Normal;
                if (value == DashStyleType.Dash)
                {
                    dashArray = DashCollection.Dash;
                }
                else if (value == DashStyleType.DotDash)
                {
                    dashArray = DashCollection.DotDash;
                }
                else if (value == DashStyleType.LongDash)
                {
                    dashArray = DashCollection.LongDash;
                }

                // Assigned before dashStyleType, and only when the value actually changes.
                DashArray = dashArray;

                dashStyleType = value;
            }
        }
    }

    /// <summary>
    ///     骨架线样式的Dash参数
    /// </summary>
    public DoubleCollection DashArray
    {
        get => dashArray;
        set => dashArray = value;
    }

    /// <summary>
    ///     是否为重标题样式
    /// </summary>
    public bool DoubleHeader
    {
        get => doubleHeader;
        set => doubleHeader = value;
    }

    /// <summary>
    ///     列标题的字体大小
    /// </summary>
    public double ColumnHeaderFontSize
    {
        get => headFontSize;
        set => headFontSize = value;
    }

    /// <summary>
    ///     单元格的字体大小
    /// </summary>
    public double CellFontSize
    {
        get => bodyFontSize;
        set => bodyFontSize = value;
    }

    /// <summary>
    ///     皮肤类型
    /// </summary>
    public TableSkinType? TableSkinType
    {
        get => skinType;
        set => skinType = value;
    }

    /// <summary>
    ///     根据行获取对应的背景
    /// </summary>
    public Brush GetFillBrushFromRow(int row)
    {
        // Row numbers are 1-based as set by the layout code, and row 1 is always the header.
        if (row == 1)
        {
            return HeaderFill;
        }

        // Odd body rows use Fill1 and even rows use Fill2; for example, row 3 gets Fill1 and row 4
        // gets Fill2.
        if (row % 2 != 0)
        {
            return Fill1;
        }

        return Fill2;
    }

    /// <summary>
    ///     转换为保存对象
    /// </summary>
    public TableSkinSaveInfo ToSaveInfo()
    {
        // Dash is copied with ToList, so later edits to DashArray do not reach the saved object.
        var saveInfo = new TableSkinSaveInfo
        {
            TableSkinType = TableSkinType,
            HeaderFill = (Sytazo.Storage.Standard.Brush)HeaderFill,
            Stroke = (Sytazo.Storage.Standard.Brush)Stroke,
            StrokeThickness = StrokeThickness,
            Dash = this.DashArray.ToList(),
            HeaderFontSize = HeaderFontSize,
            HeaderForeground = (Sytazo.Storage.Standard.Brush)HeaderForeground,
            RowSkins = new List<RowSkinDetailSaveInfo>
            {
                new()
                {
                    // RowSkins keeps two entries in a fixed order: Fill1 first, then Fill2.
                    Fill = (Sytazo.Storage.Standard.Brush)Fill1
                },
                new()
                {
                    Fill = (Sytazo.Storage.Standard.Brush)Fill2
                }
            }
        };

        return saveInfo;
    }
}
