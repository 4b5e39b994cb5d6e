/*
 * Sets a resize cursor on an element according to the current rotation of the selection box that
 * contains it. The sensor object is itself the value of the Angle attached property, and XAML
 * creates it from a number through ScaleCornerRotationCursorSensorConverter. The change callback
 * moves the sensor's MouseEnter subscription onto the new element. Each time the pointer enters,
 * the sensor finds the nearest ISelectionOperator ancestor, adds its own offset angle to that
 * operator's rotation, snaps the sum to one of eight 45-degree directions and assigns the matching
 * cursor.
 */
using Sytazo.Paint.Features.Elements;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.SelectionBoxs;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Sytazo.Paint.Features.SelectionBoxs;

/// <summary>
/// <see cref="ScaleCornerRotationCursorSensor"/> 可以将鼠标靠近的某个旋转缩放选择框拐角的鼠标指针设置为一定角度的旋转鼠标指针。
/// 拥有 <see cref="AngleProperty"/> 附加属性，设置附加属性将会将带附加属性的元素的鼠标赋值。
/// </summary>
[TypeConverter(typeof(ScaleCornerRotationCursorSensorConverter))]
public class ScaleCornerRotationCursorSensor : DependencyObject
{
    /// <summary>
    /// The value type is the sensor object rather than a double, so each element carries a sensor
    /// with its own fixed offset; the default of null means the element gets no cursor handling.
    /// </summary>
    public static readonly DependencyProperty AngleProperty = DependencyProperty.RegisterAttached
    (
        "Angle",
        typeof(ScaleCornerRotationCursorSensor),
        typeof(ScaleCornerRotationCursorSensor),
        new PropertyMetadata(null, AnglePropertyChangedCallback)
    );

    /// <summary>
    /// 设置 进行鼠标拐角设置的角度，此角度是相对于0度的角度的偏移
    /// </summary>
    /// <param name="element">进行附加的元素</param>
    /// <param name="value">要设置的值</param>
    public static void SetAngle(FrameworkElement element, ScaleCornerRotationCursorSensor value)
        => element.SetValue(AngleProperty, value);

    public static ScaleCornerRotationCursorSensor GetAngle(FrameworkElement element)
        => ((ScaleCornerRotationCursorSensor) element.GetValue(AngleProperty));


    /// <summary>
    /// 创建一个新的 <see cref="ScaleCornerRotationCursorSensor"/> 类型的对象
    /// </summary>
    /// <param name="angle">设置的角度，此角度是相对于0度的角度的偏移，偏移值是自动根据角度判断</param>
    public ScaleCornerRotationCursorSensor(double angle)
    {
        // The offset is fixed for the life of the sensor, so a different angle needs a new sensor
        // assigned to the property.
        _offsetAngle = angle;
    }

    /// <summary>
    /// 附加属性修改时的回调
    /// </summary>
    /// <param name="d">进行修改的依赖项</param>
    /// <param name="e">参数</param>
    private static void AnglePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // 旧值
        var oldSensor = ((ScaleCornerRotationCursorSensor) e.OldValue);
        // 新值
        var newSensor = ((ScaleCornerRotationCursorSensor) e.NewValue);
        // The old value is null the first time the property is set on an element; otherwise the
        // old sensor stops listening before the new one starts.
        if (oldSensor != null)
        {
            oldSensor.Detach();
        }

        if (newSensor != null)
        {
            // The cast holds for values set through SetAngle, which only accepts a
            // FrameworkElement.
            newSensor.Attach((FrameworkElement) d);
        }
    }

    /// <summary>
    /// 进行附加
    /// </summary>
    /// <param name="target">进行挂载的元素</param>
    private void Attach(FrameworkElement target)
    {
        // The element is kept so the mouse handler can search its ancestors and Detach can
        // unsubscribe from the same element.
        _target = target;
        _target.MouseEnter += Target_MouseEnter;
    }

    /// <summary>
    /// 脱钩
    /// </summary>
    private void Detach()
    {
        _target.MouseEnter -= Target_MouseEnter;
    }

    /// <summary>
    /// 进行挂载的元素的鼠标进入了
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Target_MouseEnter(object sender, MouseEventArgs e)
    {
        // The operator is looked up on each entry, so the cursor follows whichever selection
        // operator contains the element at that moment.
        var selectionOperator = _target.FindVisualAncestorByInterface<ISelectionOperator>();
        if (selectionOperator == null)
        {
            // Outside any selection operator the local cursor is removed, so the element falls
            // back to its inherited or styled cursor.
            _target.ClearValue(FrameworkElement.CursorProperty);
            return;
        }

        // 创建拐角的角度
        var cornerNumber = (int)Math.Round(GetRotation(selectionOperator) / 45);
        // 进行限幅，从 0 ~ 7
        cornerNumber = (cornerNumber % 8 + 8) % 8;
        // Dividing by 45 and rounding picks the nearest direction, and the double modulo maps
        // negative results into 0..7. A rotation of 30 plus an offset of 90 gives 120 / 45 = 2.67,
        // which rounds to 3, the WE cursor. A sum of -100 gives -2.22, which rounds to -2, and (-2
        // % 8 + 8) % 8 = 6, the NESW cursor. Math.Round rounds halves to even, so exactly 22.5
        // degrees gives 0.
        _target.Cursor = _cursors[cornerNumber];
    }

    /// <summary>
    /// 获取当前旋转的角度
    /// </summary>
    /// <param name="selectionOperator">选择框操作</param>
    /// <returns>相对于 0 度的角度</returns>
    private double GetRotation(ISelectionOperator selectionOperator)
    {
        // Only when exactly one element is selected and it is grouped is the rotation of its
        // top-level GroupElement added as well. With several selected elements, or with an
        // ungrouped one, only the operator's rotation and the offset count.
        if (selectionOperator.SelectedElements.Count == 1)
        {
            var first = selectionOperator.SelectedElements.First();
            if (first.IsGrouped())
            {
                // 获得成组元素组
                var top = first.TopGroupElement();
                if (top is GroupElement)
                {
                    return selectionOperator.Rotation + _offsetAngle + top.Rotation;
                }
            }
        }

        return selectionOperator.Rotation + _offsetAngle;
    }

    /// <summary>
    /// 进行鼠标的挂载的内容，长度 9 ，前 8 个按每 45 度一个方向依次排列
    /// </summary>
    private static readonly Cursor[] _cursors =
    {
        CustomCursors.GetCursor(CursorStyle.NWSE),
        CustomCursors.GetCursor(CursorStyle.NS),
        CustomCursors.GetCursor(CursorStyle.NESW),
        CustomCursors.GetCursor(CursorStyle.WE),
        CustomCursors.GetCursor(CursorStyle.NWSE),
        CustomCursors.GetCursor(CursorStyle.NS),
        CustomCursors.GetCursor(CursorStyle.NESW),
        CustomCursors.GetCursor(CursorStyle.WE),
        CustomCursors.GetCursor(CursorStyle.Rotate)
    };

    /// <summary>
    /// 偏移角度
    /// </summary>
    private readonly double _offsetAngle;

    /// <summary>
    /// 进行附加的元素
    /// </summary>
    private FrameworkElement _target;
}

/// <summary>
/// 可以将字符串的转换为 <see cref="ScaleCornerRotationCursorSensor"/> 进行 XAML 的附加属性转换器
/// XAML 中，是输入
/// &lt;FrameworkElement ... sys:attachedProperties.ScaleCornerRotationCursorSensor.Angle="90" /&gt; 的可转换内容
/// </summary>
class ScaleCornerRotationCursorSensorConverter : TypeConverter
{
    /// <inheritdoc />
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string);

    /// <inheritdoc />
    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
        // The culture passed in by the XAML parser decides the decimal and thousands separators,
        // and NumberStyles.Float also allows exponent notation.
        if (value is string str && 
            double.TryParse(str, NumberStyles.Float | NumberStyles.AllowThousands, culture, out var angle))
        {
            return new ScaleCornerRotationCursorSensor(angle);
        }

        // This is reached for non-string input as well as for text that does not parse.
        throw new ArgumentException("输入的值不符合规范，需要可以转换为 double ");
    }
}
