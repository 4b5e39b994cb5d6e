/*
 * Holds the point eraser's size, 60x90 by default, raises a change notification only on real
 * changes, and copies the size over from another settings object of this type.
 */
using System;
using System.Windows;
using Sytazo.Paint.Inks.Resources;
using Sytazo.Paint.Framework.Settings;

namespace Sytazo.Paint.Settings;

/// <summary>
///  点擦写配置类
/// </summary>
public class PointEraserBoardSettings: BoardSettings, IUpdateBoardSettings
{
    /// <summary>
    /// 点擦大小
    /// </summary>
    public Size PointEraserSize
    {
        get => _pointEraserSize;

        set
        {
            if (value.Equals(_pointEraserSize))
            {
                return;
            }

            _pointEraserSize = value;
            OnPropertyChanged(nameof(PointEraserSize));
        }
    }

    public void UpdateBoardSettings(BoardSettings boardSettings)
    {
        // The incoming settings are cast directly, so any other BoardSettings type throws
        // InvalidCastException. The update goes through the property so that listeners are
        // notified.
        PointEraserSize = ((PointEraserBoardSettings) boardSettings).PointEraserSize;
    }

    private Size _pointEraserSize = new Size(60, 90);
}
