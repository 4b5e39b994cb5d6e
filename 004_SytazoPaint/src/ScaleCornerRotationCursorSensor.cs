/*
 * Gives a corner handle a resize cursor that matches its on-screen direction once the selection is
 * rotated. A sensor holds a fixed base angle in degrees, which XAML can supply as a string through
 * the converter. It is attached to a FrameworkElement through the Angle attached property, whose
 * change callback detaches the old sensor and hooks MouseEnter for the new one. On each mouse
 * enter, the rotation of the nearest ISelectionOperator ancestor is added to the base angle, and
 * one of eight cursors is picked by 45° sector.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Input;

namespace Sytazo.Paint
{
  /// <summary>
  ///     角落旋转光标感应器
  /// </summary>
  [TypeConverter(typeof(ScaleCornerRotationCursorSensorConverter))]
  public class ScaleCornerRotationCursorSensor : DependencyObject
  {
    /// <summary>
    ///     角度感应器附加属性标识
    /// </summary>
    public static readonly DependencyProperty AngleProperty = DependencyProperty.RegisterAttached(
      "Angle", typeof ( ScaleCornerRotationCursorSensor ), typeof ( ScaleCornerRotationCursorSensor ), new PropertyMetadata( null, AnglePropertyChangedCallback ) );

    /// <summary>
    /// Indices 0–7 stand for 0°, 45°, … 315°. The four two-way arrows repeat because opposite
    /// directions share a cursor. The Rotate cursor at index 8 is never reached by the modulo-8
    /// lookup in Target_MouseEnter.
    /// </summary>
    private static readonly Cursor[] RotationCursors = {
                                                       CursorCreator.Create ( CursorStyle.NS ), CursorCreator.Create ( CursorStyle.NESW ),
                                                       CursorCreator.Create ( CursorStyle.WE ), CursorCreator.Create ( CursorStyle.NWSE ),
                                                       CursorCreator.Create ( CursorStyle.NS ), CursorCreator.Create ( CursorStyle.NESW ),
                                                       CursorCreator.Create ( CursorStyle.WE ), CursorCreator.Create ( CursorStyle.NWSE ),
                                                       CursorCreator.Create ( CursorStyle.Rotate )
                                                     };

    private readonly Double _angle;
    /// <summary>
    /// Set by Attach and used by Detach and the mouse handler; a sensor tracks one target at a
    /// time.
    /// </summary>
    private FrameworkElement _target;

    /// <summary>
    ///     设置元素的角度感应器。
    /// </summary>
    public static void SetAngle ( FrameworkElement element, ScaleCornerRotationCursorSensor value ) {
      element.SetValue ( AngleProperty, value );
    }

    /// <summary>
    ///     获取元素的角度感应器。
    /// </summary>
    public static ScaleCornerRotationCursorSensor GetAngle ( FrameworkElement element ) {
      return (ScaleCornerRotationCursorSensor)element.GetValue ( AngleProperty );
    }

    /// <summary>
    ///     使用指定的角度构造一个角落旋转光标感应器。
    /// </summary>
    public ScaleCornerRotationCursorSensor ( Double angle ) {
      _angle = angle;
    }

    /// <summary>
    /// Replacing the value moves the MouseEnter subscription from the old sensor to the new one.
    /// Clearing the value only detaches.
    /// </summary>
    private static void AnglePropertyChangedCallback ( DependencyObject d, DependencyPropertyChangedEventArgs e ) {
      var oldValue = (ScaleCornerRotationCursorSensor)e.OldValue;
      var newValue = (ScaleCornerRotationCursorSensor)e.NewValue;
      if ( oldValue != null ) {
        oldValue.Detach ();
      }
      if ( newValue != null ) {
        newValue.Attach ( (FrameworkElement)d );
      }
    }

    private void Attach ( FrameworkElement target ) {
      _target = target;
      target.MouseEnter += Target_MouseEnter;
    }

    private void Detach () {
      _target.MouseEnter -= Target_MouseEnter;
    }

    private void Target_MouseEnter ( Object sender, MouseEventArgs e ) {
      // Outside a selection operator, the cursor falls back to the inherited one.
      var op = _target.FindVisualAncestorByInterface<ISelectionOperator> ();
      if ( op == null ) {
        _target.ClearValue ( FrameworkElement.CursorProperty );
        return;
      }
      // Example: rotation 100 and angle 45 give 145 / 45 = 3.22, which rounds to 3, NWSE.
      // Math.Round rounds halves to even, so 22.5° gives 0 and 67.5° gives 2.
      Int32 id = (Int32)Math.Round ( ( op.Rotation + _angle ) / 45 );
      // The double modulo wraps negative ids; for example, -1 becomes 7 and -9 also becomes 7.
      id = ( id % 8 + 8 ) % 8;
      _target.Cursor = RotationCursors[id];
    }
  }

  /// <summary>
  /// Builds a sensor from a string angle parsed with the given culture. A non-numeric string throws
  /// FormatException.
  /// </summary>
  internal class ScaleCornerRotationCursorSensorConverter : TypeConverter
  {
    public override Boolean CanConvertFrom ( ITypeDescriptorContext context, Type sourceType ) {
      return sourceType == typeof ( String );
    }

    public override Object ConvertFrom ( ITypeDescriptorContext context, CultureInfo culture, Object value ) {
      return new ScaleCornerRotationCursorSensor ( Double.Parse ( (String)value, culture ) );
    }
  }
}
