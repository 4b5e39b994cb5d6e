/*
 * Observable highlighter settings: the pen's width-height ratio, default 1.0, and its opacity,
 * default 0.3. Each setter raises PropertyChanged only when the value actually changes.
 */
using System;
using Sytazo.Paint.Framework.Settings;

namespace Sytazo.Paint.Inks.Highlighter;

public class HighlighterWritingModeSettings : BoardSettings
{
    public const double DefaultHighlighterOpacity = 0.3;

    /// <summary>
    ///     获取或设置笔的宽高比
    /// </summary>
    public double WidthHeightRatio
    {
        get => _widthHeightRatio;
        set
        {
            // Equal values return early, so listeners such as the writing mode do not redo
            // renderer updates for sets that change nothing.
            if (value.Equals(_widthHeightRatio))
            {
                return;
            }

            _widthHeightRatio = value;
            OnPropertyChanged(nameof(WidthHeightRatio));
        }
    }

    public double HighlighterOpacity
    {
        get => _highlighterOpacity;
        set
        {
            if (value.Equals(_highlighterOpacity))
            {
                return;
            }

            _highlighterOpacity = value;
            OnPropertyChanged(nameof(HighlighterOpacity));
        }
    }

    private double _widthHeightRatio = 1.0;
    private double _highlighterOpacity = DefaultHighlighterOpacity;
}
