/*
 * Board settings for the eraser: a size in device-independent units scaled for system DPI, screen
 * width and board zoom, plus a factory for the visual that follows the pointer.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Paint.Resources;
using Sytazo.Windows.Monitor;
using Size = System.Windows.Size;
using DpiSystem = Sytazo.Windows.Dpi.System;

namespace Sytazo.Paint.Settings
{
    public class EraserSettings : BoardAttachedSettings
    {
        #region Static Properties

        /// <summary>
        /// Shared by every instance; GetEraserSizeOfDpi divides it by the system DPI factors.
        /// </summary>
        public static Size DefaultEraserSize { get; set; } = new Size(48, 72);

        #endregion Static Properties

        #region Dependency properties

        public static readonly DependencyProperty EraserSettingsProperty;

        static EraserSettings()
        {
            EraserSettingsProperty = RegisterDependencyProperty<EraserSettings>();
        }

        #endregion Dependency properties

        public EraserSettings()
        {
            CreateEraserVisual = DefaultCreateEraserVisual;
        }

        /// <summary>
        /// the eraser visual that move follow the cursor and with the same area as the eraser
        /// </summary>
        public Func<Size, FrameworkElement> CreateEraserVisual { get; set; }

        /// <summary>
        ///     获取默认的橡皮擦大小
        ///     解决bug#16991【设备】普通用户帮助，使用橡皮擦擦除箭头后不能恢复
        /// </summary>
        /// <returns></returns>
        internal Size GetEraserSize()
        {
            // The ratio is the primary screen's pixel width over 1920, divided by 1.2; the
            // DPI-adjusted size is then divided by Board.ContentScale and multiplied by it. At DPI
            // factor 1.5, width 1920 and ContentScale 1, 48 × 72 becomes 32 × 48, and times 0.833
            // gives about 26.7 × 40.
            double dpiRatio = PrimaryDevice.PixelBounds.Width / 1920.0 / 1.2;
            return Scale(GetEraserSizeOfDpi(), 1 / Board.ContentScale * dpiRatio);
        }

        private FrameworkElement DefaultCreateEraserVisual(Size touchArea)
        {
            return new EraserView
            {
                Width = touchArea.Width,
                Height = touchArea.Height,
                RenderTransform = new TranslateTransform(),
                IsHitTestVisible = false,
                Cursor = Cursors.None
            };
        }

        private Size GetEraserSizeOfDpi()
        {
            // A zero factor would divide by zero, so the unscaled default is returned instead.
            if (DpiSystem.FactorX.Equals(0.0) || DpiSystem.FactorY.Equals(0.0))
                return DefaultEraserSize;
            return new Size(DefaultEraserSize.Width/DpiSystem.FactorX, DefaultEraserSize.Height/DpiSystem.FactorY);
        }

        private static Size Scale(Size size, double scale)
        {
            return new Size(size.Width * scale, size.Height * scale);
        }
    }
}
