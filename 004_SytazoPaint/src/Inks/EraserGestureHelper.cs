/*
 * Decides whether a non-mouse stylus input on a slide is an eraser gesture, and turns the measured
 * contact size into an eraser size. Both public methods go through GetTouchArea, which picks where
 * the contact size comes from based on the board's EraserGestureSettings. It reads either the raw
 * touch SDK or WPF touch data, falls back between them, and also returns which source actually
 * produced the area. WPF data is read either by reflection on the raw stylus input report or
 * through the TouchDevice touch point. Two static flags turn a reflection path off for good after
 * it fails once. Settings are looked up again on every call from the slide's logical parent Board.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Input.StylusPlugIns;
using Sytazo.Diagnostics.Annotations;
using Sytazo.IO;
using Sytazo.Paint.Inks.RawTouchEngine;
using Sytazo.Paint.Settings;
using Sytazo.Reflection;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 手势擦除的帮助类。
    /// </summary>
    /// <remarks>从 4783 版本起起，拆分 IsEraserGesture 和 GetEraserGesture 部分的逻辑，统一获取黑板接触面积信息的逻辑。</remarks>
    internal static class EraserGestureHelper
    {
        /// <summary>
        /// Cleared only when the reflection read throws MissingMethodException. From then on every
        /// call uses GetTouchAreaByWpfWithDevice, and nothing sets it back to true.
        /// </summary>
        private static bool _useRawInputMethod = true;

        /// <summary>
        /// Cleared when reading TouchDevice by reflection throws. After that GetTouchDevice returns
        /// null for stylus events, so the device-based path yields no area for them.
        /// </summary>
        private static bool _canGetTouchDevice = true;

        /// <summary>
        /// 是否是手势擦除操作。
        /// </summary>
        public static bool IsEraserGestrue(DeviceInputEventArgs e, Slide slide)
        {
            // Mouse input never counts as a gesture, whatever its reported size.
            if (e.Type == DeviceType.Mouse)
            {
                return false;
            }
            if (slide == null)
            {
                TouchDebugger.Log("IsEraserGesture 方法判断为 false， 因为 CurrentSlide == null");
                return false;
            }
            // Only events whose original args are StylusEventArgs go on to the area check.
            if (!(e.OriginEventArgs is StylusEventArgs))
            {
                return false;
            }
            // The returned source can differ from the configured one after a fallback, so the
            // settings judge the size against the source that really measured it.
            var (area, source) = GetTouchArea(e, slide);
            if (area == null)
            {
                TouchDebugger.Log("未找到TouchArea");
                return false;
            }
            var settings = GetEraserGestureSettings(slide);
            // Missing gesture settings give false through the null-conditional comparison.
            var result = settings?.IsEraserGesture(area.Size, source) == true;
            // The diagnostic text is built only while TouchDebugger.IsDebuging is set, so normal
            // input pays no formatting cost.
            if (result == false && TouchDebugger.IsDebuging)
            {
                var sb = new StringBuilder();
                sb.Append("IsEraserGesture 方法判断为 false， area 不符合手势擦除的标准");
                sb.AppendLine($"point:{area.Position:f1}, size:{area.Size:f1}");
                TouchDebugger.Log(sb);
            }

            return result;
        }

        /// <summary>
        /// 尝试获取手势擦除的尺寸，如果没在进行手势操作则返回 null。
        /// </summary>
        public static Size? GetEraserSize(DeviceInputEventArgs args, Slide slide)
        {
            // Unlike IsEraserGestrue, this does not filter mouse or non-stylus events. A null area
            // becomes a null size in NormalizeSize.
            var (area, source) = GetTouchArea(args, slide);
            return NormalizeSize(area?.Size, slide, source);
        }

        private static (TouchArea area, EraserGestureTouchInfoSource source) GetTouchArea(DeviceInputEventArgs args, Slide slide)
        {
            var settings = GetEraserGestureSettings(slide);
            // A source of None disables the gesture, and the reported source is None too.
            if (settings == null || settings.EraserGestureTouchInfoSource == EraserGestureTouchInfoSource.None)
            {
                return (null, EraserGestureTouchInfoSource.None);
            }

            if (settings.EraserGestureTouchInfoSource == EraserGestureTouchInfoSource.TouchSDKFirst)
            {
                // On a MelnoZa frame the SDK result is returned as is, even when null, with no WPF
                // fallback. Otherwise a WPF area is reported as WpfTouchPointFirst, so the ratio
                // is taken for the source that actually measured it.
                if (MelnoZaInfoProvider.IsMelnoZaFrame == true)
                {
                    return (GetTouchAreaByTouchSdk(args, slide), EraserGestureTouchInfoSource.TouchSDKFirst);
                }

                var area = GetTouchAreaByWpfTouchPoint(args, slide);
                return area != null
                    ? (area, EraserGestureTouchInfoSource.WpfTouchPointFirst)
                    : (null, EraserGestureTouchInfoSource.TouchSDKFirst);
            }
            else if (settings.EraserGestureTouchInfoSource == EraserGestureTouchInfoSource.WpfTouchPointFirst)
            {
                var area = GetTouchAreaByWpfTouchPoint(args, slide);
                if (area != null)
                {
                    return (area, EraserGestureTouchInfoSource.WpfTouchPointFirst);
                }

                // The SDK fallback is used only on a MelnoZa frame; otherwise a missing WPF area
                // ends the lookup with null.
                if (MelnoZaInfoProvider.IsMelnoZaFrame != true)
                {
                    return (null, EraserGestureTouchInfoSource.WpfTouchPointFirst);
                }
                return (GetTouchAreaByTouchSdk(args, slide), EraserGestureTouchInfoSource.TouchSDKFirst);
            }

            // Any other enum value throws here, and the callers in this class do not catch it, so
            // each new source value has to be handled above.
            throw new NotSupportedException($"{settings.EraserGestureTouchInfoSource} is not supported.");
        }

        private static TouchArea GetTouchAreaByTouchSdk(DeviceInputEventArgs args, Slide slide)
        {
            // The SDK is queried at screen coordinates, so the slide-relative position is
            // converted first.
            return RawTouch.GetTouchArea(slide.PointToScreen(args.Position));
        }

        private static TouchArea GetTouchAreaByWpfTouchPoint(DeviceInputEventArgs args, Slide slide)
        {
            if (!_useRawInputMethod)
            {
                return GetTouchAreaByWpfWithDevice(args, slide);
            }
            return GetTouchAreaByWpfWithRawInput(args);
        }

        private static TouchArea GetTouchAreaByWpfWithDevice(DeviceInputEventArgs args, Slide slide)
        {
            // The touch point is taken relative to the window that hosts the slide.
            var window = Window.GetWindow(slide);
            var touchPoint = GetTouchDevice(args.OriginEventArgs)?.GetTouchPoint(window);
            if (touchPoint == null)
            {
                return null;
            }
            // An empty or zero size means the device reported no contact area. It is treated as no
            // area, so GetTouchArea can fall back to the other source.
            if (touchPoint.Size == Size.Empty || touchPoint.Size == default(Size))
            {
                return null;
            }
            return new TouchArea { Position = touchPoint.Position, Size = touchPoint.Size };
        }

        private static TouchArea GetTouchAreaByWpfWithRawInput(DeviceInputEventArgs args)
        {
            if (args.Type == DeviceType.Mouse)
            {
                return null;
            }

            try
            {
                // Reads the InputReport property by name through reflection, then the
                // RawStylusInput property of that report, to get the raw stylus samples.
                var inputReport = Reflector.GetProperty(args.OriginEventArgs, "InputReport");
                var rawStylus = (RawStylusInput) Reflector.GetProperty(inputReport, nameof(RawStylusInput));
                if (rawStylus == null)
                {
                    return null;
                }
                var stylusPoints = rawStylus.GetStylusPoints();
                // The size comes from the most recent sample in the report.
                var lastPoint = stylusPoints.LastOrDefault();

                // TouchAreaHelper converts the raw width and height into device-independent
                // pixels.
                var width = TouchAreaHelper.GetStylusPointWidthOrHeight(lastPoint, true);
                var height = TouchAreaHelper.GetStylusPointWidthOrHeight(lastPoint, false);
                return new TouchArea { Position = lastPoint.ToPoint(), Size = new Size(width, height) };
            }
            catch (MissingMethodException err)
            {
                // A missing member means this reflection path cannot work in this runtime. The
                // flag switches all later calls to the device path, and this call returns null.
                _useRawInputMethod = false;
                Log.Error(err);
                return null;
            }
            catch (Exception)
            {
                // 这个是正常情况没有数据
                return null;
            }
        }

        /// <summary>
        /// Scales the configured eraser size by a ratio that the gesture settings derive from the
        /// contact size and source. For example, an eraser of 40×60 with ratio 1.5 gives 60×90. A
        /// null size, slide, eraser settings, eraser size or gesture settings gives null.
        /// </summary>
        private static Size? NormalizeSize(Size? size, Slide slide, EraserGestureTouchInfoSource source)
        {
            if (size == null || slide == null)
            {
                return null;
            }

            var eraserSettings = GetEraserSettings(slide);
            if (eraserSettings is null)
            {
                return null;
            }
            
            var eraserSize = eraserSettings.GetEraserSize();
            var settings = GetEraserGestureSettings(slide);
            if (eraserSize != null && settings != null)
            {
                var ratio = settings.GetEraserSizeRatio(size.Value, source);
                return new Size(eraserSize.Value.Width * ratio, eraserSize.Value.Height * ratio);
            }

            return null;
        }

        private static TouchDevice GetTouchDevice(InputEventArgs args)
        {
            // Touch args carry the device directly. Stylus args need the TouchDevice property of
            // StylusDevice, read by name through reflection.
            if (args is TouchEventArgs touchEventArgs)
            {
                return touchEventArgs.TouchDevice;
            }
            if (!(args is StylusEventArgs stylusEventArgs))
            {
                return null;
            }
            try
            {
                // Once the reflection has failed, it is not tried again.
                if (!_canGetTouchDevice) return null;
                return (TouchDevice)Reflector.GetProperty(stylusEventArgs.StylusDevice, "TouchDevice");
            }
            catch
            {
                _canGetTouchDevice = false;
                return null;
            }
        }

        [CanBeNull]
        private static EraserGestureSettings GetEraserGestureSettings(Slide slide)
        {
            if (slide == null)
            {
                return null;
            }
            // The slide's logical parent is cast to Board, so a parent of any other type throws
            // InvalidCastException. A null parent gives null settings.
            var board = (Board)LogicalTreeHelper.GetParent(slide);
            if (board == null)
            {
                return null;
            }
            return BoardAttachedSettingsUtil.Settings<EraserGestureSettings>(board);
        }

        [CanBeNull]
        private static EraserSettings GetEraserSettings(Slide slide)
        {
            if (slide == null)
            {
                return null;
            }
            // Uses the same Board lookup as GetEraserGestureSettings, but reads the EraserSettings
            // attached to the board.
            var board = (Board)LogicalTreeHelper.GetParent(slide);
            if (board == null)
            {
                return null;
            }
            return BoardAttachedSettingsUtil.Settings<EraserSettings>(board);
        }
    }
}
