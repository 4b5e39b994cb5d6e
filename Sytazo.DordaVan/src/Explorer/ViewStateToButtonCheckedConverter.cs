/*
 * Maps the current ViewState to whether a radio button is checked. The converter parameter names
 * the button's state and is parsed case-insensitively, and the result is true only when it matches
 * the bound value.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Sytazo.DordaVan.Explorer;

/// <summary>
/// 用于将文件视图状态转换为单选框是否选中的值转换器。
/// </summary>
public class ViewStateToButtonCheckedConverter : IValueConverter
{
    /// <inheritdoc cref="IValueConverter.Convert"/>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A value that is not a ViewState, or a parameter that does not parse, gives false. The
        // parameter must not be null, because ToString is called on it.
        if (value is ViewState viewState)
        {
            // 从参数中获取视图状态实例。
            if (Enum.TryParse<ViewState>(parameter.ToString(), true, out var buttonState))
            {
                // 如果当前视图状态和单选框代表的状态一致，说明单选框状态为选中，否则为不选中。
                return viewState == buttonState;
            }
        }

        return false;
    }

    /// <summary>
    /// Only one-way bindings are supported, and any call back from the button throws here.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
