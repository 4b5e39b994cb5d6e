/*
 * Device input arguments extended with where the input came from and a hit test provider that
 * resolves the slide and element under the input. The protected constructor builds the provider
 * from the original event source, the position and the device type. Clone makes a shallow copy, so
 * a clone shares its provider with the original. FromDeviceInput clones mode arguments, keeping
 * their runtime type, and wraps any other device input.
 */
using Sytazo.Diagnostics.Annotations;
using Sytazo.Windows.Input;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Ink;

namespace Sytazo.Paint
{
   /// <summary>
   /// 表示 <see cref="Mode"/> 类关联的数据源输入事件参数。
   /// </summary>
   public class ModeInputEventArgs : DeviceInputEventArgs, ICloneable
   {
      /// <summary>
      /// 指定事件是本地模式下产生的还是远程桌面模式下产生的。
      /// </summary>
      public InputSource Source { get; set; }

      /// <summary>
      /// 获取当前屏幕元素命中测试的提供程序。
      /// </summary>
      public IModeHitTestProvider HitTestProvider { get; set; }

      /// <summary>
      /// 获取指定位置处的屏幕元素。
      /// <para>此属性的值从 <see cref="HitTestProvider"/> 中得到。</para>
      /// </summary>
      public Slide Slide => HitTestProvider?.Slide;

      /// <summary>
      /// 获取指定位置处的屏幕元素。
      /// <para>此属性的值从 <see cref="HitTestProvider"/> 中得到。</para>
      /// </summary>
      [CanBeNull]
      public Element Element => HitTestProvider?.Element;

      /// <summary>
      /// 获取设备输入的事件源。
      /// </summary>
      public DependencyObject HittedSource { get; }

      /// <summary>
      /// Sets Source to Local by chaining to the overload below.
      /// </summary>
      [Obsolete("请使用 ModeInputEventArgs.FromDeviceInput 替代。")]
      public ModeInputEventArgs(int id, Point position, DeviceType type, DeviceButton button, IEnumerable<StylusPoint> touchPoints, InputEventArgs args)
          : this(id, position, type, button, InputSource.Local, touchPoints, args)
      {
      }

      [Obsolete("请使用 ModeInputEventArgs.FromDeviceInput 替代。创建后，手动设置 Source 的值。")]
      public ModeInputEventArgs(int id, Point position, DeviceType type, DeviceButton button, InputSource source, IEnumerable<StylusPoint> touchPoints, InputEventArgs args)
          : this(args, id, position, type, button, touchPoints)
      {
         Source = source;
      }

      protected ModeInputEventArgs([CanBeNull] InputEventArgs args, int id, Point position, DeviceType type, DeviceButton button, IEnumerable<StylusPoint> touchPoints)
          : base(id, position, type, button, touchPoints, args)
      {
         // Null when no input event was given or its original source is not a DependencyObject.
         HittedSource = args?.OriginalSource as DependencyObject;

         HitTestProvider = new ModeHitTestProvider(HittedSource, position, type);
      }

      object ICloneable.Clone()
      {
         // A shallow copy: it keeps the runtime type and shares reference members such as
         // HitTestProvider.
         return MemberwiseClone();
      }

      public ModeInputEventArgs Clone()
      {
         return (ModeInputEventArgs)MemberwiseClone();
      }

      public static ModeInputEventArgs FromDeviceInput(DeviceInputEventArgs e)
      {
         // A drag instance cloned through Clone is still a ModeInputDragEventArgs at run time, so
         // its origin and offsets survive.
         if (e is ModeInputDragEventArgs modeInputDragEventArgs)
         {
            return modeInputDragEventArgs.Clone();
         }
         if (e is ModeInputEventArgs modeInputEventArgs)
         {
            return modeInputEventArgs.Clone();
         }

         // Wrapped arguments get a new hit test provider, and Source is left unset.
         return new ModeInputEventArgs(e.OriginEventArgs, e.Id, e.Position, e.Type, e.Button, e.GetStylusPoints())
         {
            VirtualType = e.VirtualType
         };
      }
   }
}
