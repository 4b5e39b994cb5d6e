using System.ComponentModel;
using System.Globalization;
using System.Windows;

namespace Sytazo.Windows.Input;

/// <summary>
///     表示在多种输入设备下具有不同值的数据类型。
/// </summary>
/// <typeparam name="T">该类型表示的数据的内容类型，可以是主值类型，也可以是复杂的参考类型。</typeparam>
public class DeviceInputDifferentialValue<T>
{
    #region 构造函数与公共属性

    /// <summary>
    ///     使用一个同一的数据来初始化 <see cref="T:Sytazo.Windows.Input.DeviceInputDifferentialValue`1" /> 类型的新实例。
    /// </summary>
    /// <param name="uniformValue">该类型初始采用的统一的数据值。相当于 <see cref="P:Sytazo.Windows.Input.DeviceInputDifferentialValue`1.Mouse" />、<see cref="P:Sytazo.Windows.Input.DeviceInputDifferentialValue`1.Touch" />、<see cref="P:Sytazo.Windows.Input.DeviceInputDifferentialValue`1.Stylus" />
    ///     使用的初值都是该值。
    /// </param>
    public DeviceInputDifferentialValue(T uniformValue)
        : this(uniformValue, uniformValue, uniformValue)
    {
    }

    /// <summary>
    ///     使用指定的不同输入设备下的值来初始化 <see cref="T:Sytazo.Windows.Input.DeviceInputDifferentialValue`1" /> 类型的新实例。
    /// </summary>
    /// <param name="mouse">鼠标的值。</param>
    /// <param name="touch">触摸的值。</param>
    /// <param name="stylus">触控笔的值。</param>
    public DeviceInputDifferentialValue(T mouse, T touch, T stylus)
    {
        // The single-value constructor chains here with the same value three times, so all three
        // devices start equal.
        Mouse = mouse;
        Touch = touch;
        Stylus = stylus;
    }

    /// <summary>
    ///     获取或设备该实例在鼠标输入设备下的值。
    /// </summary>
    public T Mouse { get; set; }

    /// <summary>
    ///     获取或设备该实例在触摸输入设备下的值。
    /// </summary>
    public T Touch { get; set; }

    /// <summary>
    ///     获取或设备该实例在触控笔输入设备下的值。
    /// </summary>
    public T Stylus { get; set; }

    #endregion
}

/// <summary>
///     表示在多种输入设备下具有不同值的双精度浮点数类型。
/// </summary>
[TypeConverter(typeof(DeviceInputDoubleDifferentialValueConverter))]
public sealed class DeviceInputDoubleDifferentialValue : DeviceInputDifferentialValue<double>
{
    #region 构造函数

    /// <summary>
    ///     使用一个统一的值类型初始化 <see cref="T:Sytazo.Windows.Input.DeviceInputDoubleDifferentialValue" /> 类型的新实例。该值将同时作为鼠标、触摸、触控笔的值。
    /// </summary>
    /// <param name="uniformValue">该类型初始化的。</param>
    public DeviceInputDoubleDifferentialValue(double uniformValue)
        : base(uniformValue)
    {
    }

    /// <summary>
    ///     使用不同设备不同初值来初始化 <see cref="T:Sytazo.Windows.Input.DeviceInputDoubleDifferentialValue" /> 类型的新实例。
    /// </summary>
    /// <param name="mouse">初始的鼠标值。</param>
    /// <param name="touch">初始的触摸值。</param>
    /// <param name="stylus">初始的触控笔值。</param>
    public DeviceInputDoubleDifferentialValue(double mouse, double touch, double stylus)
        : base(mouse, touch, stylus)
    {
    }

    #endregion

    #region 全局的行为值定义

    /// <summary>
    ///     获取该值在识别拖拽行为的总允许范围。
    /// </summary>
    public static readonly DeviceInputDoubleDifferentialValue DragTolerance = new DeviceInputDoubleDifferentialValue(1, 16, 4);

    /// <summary>
    ///     获取点击行为的总判定范围。
    /// </summary>
    public static readonly DeviceInputDoubleDifferentialValue HitTestTolerance = new DeviceInputDoubleDifferentialValue(3, 10, 5);

    #endregion
}

/// <summary>
///     表示一个类型转换器，它用于将一个 <see cref="T:Sytazo.Windows.Input.DeviceInputDoubleDifferentialValue" /> 类型从值表达式转换为字符串表达式，或者相反。
/// </summary>
public class DeviceInputDoubleDifferentialValueConverter : TypeConverter
{
    #region 公共的类型转换器操作

    /// <summary>返回一个指示此转换器是否可以将对象从指定源类型转换为此类型值的值。</summary>
    /// <returns>如果此转换器可以执行转换，则为 true；否则为 false。</returns>
    /// <param name="context">一个提供格式和上下文的类型描述符。</param>
    /// <param name="sourceType">一个 <see cref="T:System.Type" />，表示要转换的类型。</param>
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
        // Only strings are accepted, which is what XAML attribute values supply.
        return sourceType == typeof(string);
    }

    /// <summary>使用指定的上下文和区域性信息将指定的值转换为此转换器所表示的类型。</summary>
    /// <returns>返回一个对象，该对象表示所转换的值。</returns>
    /// <param name="context">一个提供格式和上下文的类型描述符。</param>
    /// <param name="culture">要在其中执行转换的区域性。</param>
    /// <param name="value">要进行转换的对象。</param>
    /// <exception cref="T:System.FormatException">字符串没有采用有效格式。</exception>
    public override object ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object value)
    {
        // Spaces and commas both separate, and empty pieces are dropped, so "1, 16, 4", "1 16 4"
        // and "1,,16,4" all give three parts. Because the comma is a separator, a number cannot
        // use a comma as its decimal mark.
        var ds = ((string)value).Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
        // One part sets mouse, touch and stylus alike: "3" gives (3, 3, 3).
        if (ds.Length == 1)
        {
            // 代表统一的三重值。
            return new DeviceInputDoubleDifferentialValue(double.Parse(ds[0], CultureInfo.InvariantCulture));
        }

        if (ds.Length == 3)
        {
            // 代表分别指定的三重值。
            return new DeviceInputDoubleDifferentialValue(double.Parse(ds[0], CultureInfo.InvariantCulture), double.Parse(ds[1], CultureInfo.InvariantCulture), double.Parse(ds[2], CultureInfo.InvariantCulture));
        }

        // Reached for zero parts (an empty or blank string), two parts, or four or more. A part
        // that is not a number throws from double.Parse before this point.
        throw new FormatException("不符合预定的格式：1.0 或者 1.0,2.0,1.0 或者 1.0 2.0 1.0。");
    }

    /// <summary>返回一个指示此转换器是否可以将对象从此类型转换为指定目标类型值的值。</summary>
    /// <returns>如果此转换器可以执行转换，则为 true；否则为 false。</returns>
    /// <param name="context">一个提供格式和上下文的类型描述符。</param>
    /// <param name="destinationType">要转换为的类型。</param>
    public override bool CanConvertTo(ITypeDescriptorContext? context, Type? destinationType)
    {
        return destinationType == typeof(string);
    }

    /// <summary>使用指定的上下文和区域性信息将指定的值转换为指定类型。</summary>
    /// <returns>返回一个对象，该对象表示所转换的值。</returns>
    /// <param name="context">一个提供格式和上下文的类型描述符。</param>
    /// <param name="culture">要在其中执行转换的区域性。</param>
    /// <param name="value">要进行转换的对象。</param>
    /// <param name="destinationType">要将值转换成的目标类型。</param>
    public override object? ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object value, Type destinationType)
    {
        var differentialValue = (DeviceInputDoubleDifferentialValue)value;
        if (value != null)
        {
            // Always writes the three-part form, even when all values are equal: (1, 16, 4)
            // becomes "1,16,4", which ConvertFrom reads back as three parts.
            return FormattableString.Invariant($"{differentialValue.Mouse},{differentialValue.Touch},{differentialValue.Stylus}");
        }
        // A null value converts to null rather than throwing.
        return null;
    }

    #endregion
}
