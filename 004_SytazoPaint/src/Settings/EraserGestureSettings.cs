/*
 * Board settings that treat a large touch as an eraser gesture and size the eraser from the touch
 * area. Enabling adds an EraserGestureFilter when none exists and turns it on, with its activation
 * check tied to OnCanErase; disabling only switches that filter off. IsEraserGesture and
 * GetEraserSizeRatio call a caller-supplied hook when one is set, and otherwise use the built-in
 * defaults below.
 */
using System;
using System.Linq;
using System.Windows;
using Sytazo.Paint.Inks;
using Sytazo.Windows;

namespace Sytazo.Paint.Settings
{
    public class EraserGestureSettings : BoardAttachedSettings
    {
        public static readonly DependencyProperty EraserGestureSettingsProperty = RegisterDependencyProperty<EraserGestureSettings>();
        public bool AdjustEraserSizeByTouchArea { get; set; } = true;
        public double? EraserSizeAdjustingDurationInMilliseconds { get; set; } = 100;
        public EraserGestureTouchInfoSource EraserGestureTouchInfoSource { get; set; } = EraserGestureTouchInfoSource.TouchSDKFirst;
        /// <summary>
        /// Left null, erasing is allowed in any mode, because DelegateTo treats a missing predicate
        /// as true.
        /// </summary>
        public Predicate<Mode> OnCanErase { get; set; }
        public Func<Size, EraserGestureTouchInfoSource, bool> OnIsEraserGesture{ get; set; }
        public Func<Size, EraserGestureTouchInfoSource, double> TouchAreaToEraserSizeConversionAlgorithm { get; set; }
        public Func<EraserMode> OnCreateEraserMode { get; set; }
        public EraserGestureSettings()
        {
            // Assigned here so the default applies until it is replaced; setting it to null later
            // still falls back to the same default.
            TouchAreaToEraserSizeConversionAlgorithm = DefaultTouchAreaToEraserSizeConversionAlgorithm;
        }
        protected override void OnEnabled()
        {
            var filter =this.Board.EnableFilter<EraserGestureFilter>();
            // The lambda reads OnCanErase at each check, so assigning it after enabling still
            // takes effect.
            filter.OnCanBeActivated = FilterSettingsUtil.DelegateTo(() => OnCanErase);
        }
        protected override void OnDisabled()
        {
            this.Board.DisableFilter<EraserGestureFilter>();
        }
        internal bool IsEraserGesture(Size size, EraserGestureTouchInfoSource areaInfoSource)
        {
            if (OnIsEraserGesture != null)
            {
                return OnIsEraserGesture(size, areaInfoSource);
            }
            return DefaultIsEraserGesture(size, areaInfoSource);
        }
        internal double GetEraserSizeRatio(Size size, EraserGestureTouchInfoSource areaInfoSource)
        {
            if(TouchAreaToEraserSizeConversionAlgorithm != null)
            {
                return TouchAreaToEraserSizeConversionAlgorithm(size, areaInfoSource);
            }
            return DefaultTouchAreaToEraserSizeConversionAlgorithm(size, areaInfoSource);
        }
        private bool DefaultIsEraserGesture(Size touchArea, EraserGestureTouchInfoSource areaInfoSource)
        {
            if(areaInfoSource == EraserGestureTouchInfoSource.TouchSDKFirst)
            {
                // Both sides must be strictly larger: a 350 by 250 touch passes, and a 350 by 200
                // touch fails.
                return touchArea.Width > 300 && touchArea.Height > 200;
            }
            // Every source other than TouchSDKFirst, None included, is compared with the default
            // eraser size.
            return touchArea.Width > EraserSettings.DefaultEraserSize.Width && touchArea.Height > EraserSettings.DefaultEraserSize.Height;
        }
        private double DefaultTouchAreaToEraserSizeConversionAlgorithm(Size touchArea, EraserGestureTouchInfoSource areaInfoSource)
        {
            double sizeRatio;
            if (areaInfoSource == EraserGestureTouchInfoSource.WpfTouchPointFirst)
            {
                // Height is divided by 1.78 before the comparison. For a touch twice the default
                // width, the ratio starts at 2 and becomes 2.4 on a primary screen under 2000
                // pixels wide; any result below 1.5 is raised to 1.5.
                sizeRatio = Math.Max(touchArea.Width / EraserSettings.DefaultEraserSize.Width,
                    touchArea.Height / EraserSettings.DefaultEraserSize.Height / 1.78);
                var bounds = Monitor.PrimaryDevice.PixelBounds;
                if (bounds.Width < 2000)
                {
                    sizeRatio *= 1.2;
                }
                sizeRatio = sizeRatio > 1.5 ? sizeRatio : 1.5;
                return sizeRatio;
            }
            else
            {
                // Uses the diagonal: a 300 by 200 touch gives about 360.6, which falls in the 2.2
                // band, and a primary screen wider than 3000 pixels scales that to 1.76.
                var edge = (new Vector(touchArea.Width, touchArea.Height)).Length;
                double ratio;
                if (edge < 300)
                {
                    ratio = 1.5;
                }
                else if (edge < 720)
                {
                    ratio = 2.2;
                }
                else if (edge < 1000)
                {
                    ratio = 2.85;
                }
                else
                {
                    ratio = 3.5;
                }

                var bounds = Sytazo.Windows.Monitor.PrimaryDevice.PixelBounds;
                if (bounds.Width > 3000)
                {
                    ratio *= 0.8;
                }
                return ratio;
            }
        }
    }
}
