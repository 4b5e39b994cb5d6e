/*
 * Input arguments for a drag: besides the current position passed to the base class, they carry
 * the origin point, the offset from the origin and the offset from the previous point.
 * FromDeviceInput builds one from device input, lets the type and button be overridden, and copies
 * VirtualType and, when present, the hit test provider.
 */
using Sytazo.Diagnostics.Annotations;
using Sytazo.Windows.Input;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace Sytazo.Paint
{
   public class ModeInputDragEventArgs : ModeInputEventArgs, ICloneable
   {
      public ModeInputDragEventArgs([CanBeNull] InputEventArgs args, int id, DeviceType type, DeviceButton button, Point originPosition, Point currentPosition, Vector offsetToOrigin, Vector offsetToLast,
          IEnumerable<StylusPoint> stylusPoints)
          : base(args, id, currentPosition, type, button, stylusPoints)
      {
         OriginPosition = originPosition;

         OffsetToOrigin = offsetToOrigin;
         OffsetToLast = offsetToLast;
      }

      public Point OriginPosition { get; }
      public Vector OffsetToOrigin { get; }
      public Vector OffsetToLast { get; }

      public static ModeInputDragEventArgs FromDeviceInput(DeviceInputEventArgs e, Point originPostion, Point currentPosition, Vector offsetToOrigin, Vector offsetToLast,
          DeviceType? type = null, DeviceButton? button = null)
      {
         // The current position goes to the base constructor, which builds a fresh hit test
         // provider from it.
         var result = new ModeInputDragEventArgs(e.OriginEventArgs, e.Id, type ?? e.Type, button ?? e.Button, originPostion, currentPosition, offsetToOrigin, offsetToLast, e.GetStylusPoints())
         {
            VirtualType = e.VirtualType
         };

         // The provider from the source arguments replaces the fresh one, so a drag keeps hitting
         // what the gesture started on.
         if (e is ModeInputEventArgs modeInputEventArgs)
         {
            result.HitTestProvider = modeInputEventArgs.HitTestProvider;
         }

         return result;
      }
   }
}
