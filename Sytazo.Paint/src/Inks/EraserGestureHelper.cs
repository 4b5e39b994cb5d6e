/*
 * Decides whether a non-mouse input on a Slide counts as an eraser gesture, and derives an eraser
 * size from the contact area. IsEraserGesture and GetEraserSize both go through GetTouchArea. It
 * picks the contact-size source from the slide's EraserGestureSettings: the RawTouch SDK when
 * MelnoZaInfoProvider reports it ready, or WPF data. WPF data comes from the TouchDevice or, by
 * reflection, from the raw stylus input report. Two static flags switch off a reflection path for
 * the rest of the process after it fails. A CachePool memoizes property getters per runtime type
 * and name.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Input.StylusPlugIns;
using Sytazo.Cache;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Inks.Hardware.RawTouchEngine;
using Sytazo.Paint.Settings;
using Sytazo.Reflection;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 包含橡皮手势类型的方法
    /// </summary>
    public static class EraserGestureHelper
    {
        /// <summary>
        /// 检查该输入是否为橡皮手势
        /// </summary>
        /// <param name="e">设备输入事件参数。在对应类型设备处理事件时获取。</param>
        /// <param name="slide"></param>
        /// <returns>检测到橡皮手势时，使用橡皮；检测到非橡皮手势时，非橡皮手势</returns>
        [Obsolete("此方法命名不对，请使用 IsEraserGesture 方法")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public static bool IsEraserGestrue(DeviceInputEventArgs e, Slide slide)
        {
            // Forwards unchanged to the correctly spelled method.
            return IsEraserGesture(e, slide);
        }

        /// <summary>
        /// 检查该输入是否为橡皮手势
        /// </summary>
        /// <param name="e">设备输入事件参数。在对应类型设备处理事件时获取。</param>
        /// <param name="slide"></param>
        /// <returns>检测到橡皮手势时，使用橡皮；检测到非橡皮手势时，非橡皮手势</returns>
        public static bool IsEraserGesture(DeviceInputEventArgs e, Slide slide)
        {
            // Mouse input never counts, and a null slide returns false before any settings lookup.
            if (e.Type == DeviceType.Mouse) return false;
            if (slide is null) return false;

            var setting = GetEraserGestureSettings(slide);

            if (setting is not null)
            {
                // A custom predicate in the settings replaces the built-in check entirely,
                // including the stylus-only test below.
                if (setting.OnIsEraserGestureByInputArgs is { } onIs) return onIs.Invoke(e, slide);

                // Built-in detection runs only for stylus-originated events.
                if (e.OriginEventArgs is not StylusEventArgs) return false;
                // The returned source names which path actually produced the area, so the settings
                // can judge the size per source.
                var (point, source) = GetTouchArea(e, slide);
                if (point is null) return false;
                return setting.IsEraserGesture(point.Size, source);
            }

            return false;
        }

        /// <summary>
        /// 获取橡皮
        /// </summary>
        /// <param name="args"></param>
        /// <param name="slide"></param>
        /// <returns></returns>
        public static Size? GetEraserSize(DeviceInputEventArgs args, Slide slide)
        {
            // When no area is found, point is null and NormalizeSize returns null.
            var (point, source) = GetTouchArea(args, slide);
            return NormalizeSize(point?.Size, slide, source);
        }

        /// <summary>
        /// The returned source can differ from the configured one; for example, TouchSdkFirst
        /// falling back to WPF data reports WpfTouchPointFirst.
        /// </summary>
        private static (TouchArea, EraserGestureTouchInfoSource) GetTouchArea(DeviceInputEventArgs args, Slide slide)
        {
            var setting = GetEraserGestureSettings(slide);
            if (setting is null || setting.EraserGestureTouchInfoSource == EraserGestureTouchInfoSource.None)
            {
                return (null, EraserGestureTouchInfoSource.None);
            }

            // Under TouchSdkFirst the SDK is used only if CanUseMelnoZa, HasInitialized and
            // IsMelnoZaFrame == true all hold. Otherwise WPF data is tried, and if that fails the
            // result is null tagged TouchSdkFirst.
            if (setting.EraserGestureTouchInfoSource == EraserGestureTouchInfoSource.TouchSdkFirst)
            {
                // 构造时已进行CDLL的加载检查。当CDLL不存在时，使用WPF手势值
                if (setting.CanUseMelnoZa && MelnoZaInfoProvider.HasInitialized && MelnoZaInfoProvider.IsMelnoZaFrame == true)
                {
                    return (GetTouchAreaByTouchSdk(args, slide), EraserGestureTouchInfoSource.TouchSdkFirst);
                }
                else
                {
                    var tp = GetTouchAreaByWpfTouchPoint(args, slide);
                    if (tp != null) return (tp, EraserGestureTouchInfoSource.WpfTouchPointFirst);
                }

                return (null, EraserGestureTouchInfoSource.TouchSdkFirst);
            }

            // Under WpfTouchPointFirst the SDK is a fallback only when it is allowed, initialized
            // and reports a frame.
            if (setting.EraserGestureTouchInfoSource == EraserGestureTouchInfoSource.WpfTouchPointFirst)
            {
                var tp = GetTouchAreaByWpfTouchPoint(args, slide);
                if (tp != null) return (tp, EraserGestureTouchInfoSource.WpfTouchPointFirst);

                // 构造时已进行CDLL的加载检查。当CDLL不存在时，不使用 TouchSdk 的手势值。（WPF无法获取时，已直接返回了 null ）
                if (!setting.CanUseMelnoZa || MelnoZaInfoProvider.HasInitialized == false) return (null, EraserGestureTouchInfoSource.WpfTouchPointFirst);
                if (MelnoZaInfoProvider.IsMelnoZaFrame == true)
                {
                    return (GetTouchAreaByTouchSdk(args, slide), EraserGestureTouchInfoSource.TouchSdkFirst);
                }

                return (null, EraserGestureTouchInfoSource.WpfTouchPointFirst);
            }

            // Any other enum value throws instead of silently returning no area.
            throw new NotSupportedException($"{setting.EraserGestureTouchInfoSource} is not supported.");
        }

        private static TouchArea GetTouchAreaByTouchSdk(DeviceInputEventArgs args, Slide slide)
        {
            // RawTouch is queried by screen point, so the slide-relative position is converted
            // first.
            return RawTouch.GetTouchArea(slide.PointToScreen(args.Position));
        }

        private static TouchArea GetTouchAreaByWpfTouchPoint(DeviceInputEventArgs args, Slide slide)
        {
            // After a MissingMemberException in the raw-input path clears this flag, every later
            // call uses the TouchDevice path instead.
            if (!EnableReflectTouchInfo) return GetTouchAreaByWpfWithDevice(args, slide);
            return GetTouchAreaByWpfWithRawInput(args);
        }

        private static TouchArea GetTouchAreaByWpfWithDevice(DeviceInputEventArgs args, Slide slide)
        {
            // The touch point is measured relative to the slide's containing window.
            var window = Window.GetWindow(slide);
            // 如若还无法获取触摸点信息，那么可能是加载微软DirectManipulation的 CDLL 库失败
            var tp = GetTouchDevice(args.OriginEventArgs)?.GetTouchPoint(window);
            if (tp is null) return null;
            // An empty or zero size is treated as no data, letting callers fall back to another
            // source.
            if (tp.Size == Size.Empty || tp.Size == default) return null;
            return new TouchArea() {Position = tp.Position, Size = tp.Size};
        }

        private static TouchArea GetTouchAreaByWpfWithRawInput(DeviceInputEventArgs args)
        {
            if (args.Type == DeviceType.Mouse) return null;
            try
            {
                // Reads InputReport and then RawStylusInput by cached reflection; lookups are
                // keyed on each object's runtime type.
                var rawStylusInput =
                    (RawStylusInput) GetPropertyCache(GetPropertyCache(args.OriginEventArgs, "InputReport"),
                        "RawStylusInput");
                if (rawStylusInput is null) return null;
                // The last point in the report is used; an empty collection yields a default
                // StylusPoint.
                var lastPoint = rawStylusInput.GetStylusPoints().LastOrDefault();
                // The flag selects width (true) or height (false) from the same point.
                var width = TouchAreaHelper.GetStylusPointWidthOrHeight(lastPoint, true);
                var height = TouchAreaHelper.GetStylusPointWidthOrHeight(lastPoint, false);
                return new TouchArea() {Position = lastPoint.ToPoint(), Size = new Size(width, height)};
            }
            catch (MissingMemberException ex)
            {
                EnableReflectTouchInfo = false;
                InkTracer.LogTracer.Error(ex);
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns null unless size, slide, eraser size and gesture settings are all present.
        /// Example: eraser 40×60 with ratio 1.5 gives 60×90, and MaxEraserSize 50×100 clamps that
        /// to 50×90.
        /// </summary>
        private static Size? NormalizeSize(Size? size, [CanBeNull] Slide slide, EraserGestureTouchInfoSource source)
        {
            if (size is null || slide is null) return null;
            var eraseSize = GetEraserSettings(slide)?.GetEraserSize();
            var setting = GetEraserGestureSettings(slide);
            if (eraseSize.HasValue && setting is not null)
            {
                var ratio = setting.GetEraserSizeRatio(size.Value, source);
                var result = new Size(eraseSize.Value.Width * ratio, eraseSize.Value.Height * ratio);
                if (setting.MaxEraserSize is { } max)
                {
                    result.Width = Math.Min(result.Width, max.Width);
                    result.Height = Math.Min(result.Height, max.Height);
                }

                return result;
            }

            return null;
        }

        private static TouchDevice GetTouchDevice(InputEventArgs args)
        {
            // Touch args carry the device directly; stylus args need the reflected TouchDevice
            // property; anything else yields null.
            if (args is TouchEventArgs touchEventArgs) return touchEventArgs.TouchDevice;
            if (args is not StylusEventArgs stylusEventArgs) return null;

            try
            {
                if (EnableGetTouchDevice == false)
                {
                    return null;
                }

                return (TouchDevice) Reflector.GetProperty(stylusEventArgs.StylusDevice, "TouchDevice");
            }
            catch
            {
                // Any reflection failure turns off this lookup for all later calls.
                EnableGetTouchDevice = false;
            }

            return null;
        }

        /// <summary>
        /// Process-wide switches; nothing here sets them back to true once cleared.
        /// </summary>
        private static bool EnableReflectTouchInfo = true;
        private static bool EnableGetTouchDevice = true;

        [CanBeNull]
        private static EraserGestureSettings GetEraserGestureSettings(Slide slide)
        {
            return slide?.GetSettings<EraserGestureSettings>();
        }

        [CanBeNull]
        private static EraserSettings GetEraserSettings(Slide slide)
        {
            return slide?.GetSettings<EraserSettings>();
        }

        /// <summary>
        /// Cache keyed by runtime type and property name. The factory searches public and
        /// non-public instance properties and throws MissingFieldException when none matches.
        /// </summary>
        private static readonly CachePool<(Type Type, string), Func<object, object>> propertyCache = new((info) =>
        {
            (Type type, string propName) = info;
            var field = type.GetProperty(propName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (field == null) throw new MissingFieldException(propName);
            return (o) => field.GetValue(o, null);
        }, false);

        private static object GetPropertyCache(object obj, string propertyName)
        {
            // obj must be non-null, since its runtime type forms the cache key.
            return propertyCache[(obj.GetType(), propertyName)](obj);
        }
    }
}
