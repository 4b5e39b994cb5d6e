/*
 * Keeps at most one ShapeInfoBar window, created on demand and owned by the main window.
 * SetLocation and SetText create it when it is absent, HideWindow leaves it alive, and CloseWindow
 * closes it and clears the field so the next call builds a fresh one.
 */
using System.Windows;

namespace Sytazo.Paint.Shapes
{
    public static class ShapeInfoBarManager
    {
        /// <summary>
        /// 虚线编辑工具的封装类
        /// </summary>
        private static ShapeInfoBar _shapeInfoBar;

        /// <summary>
        /// 静态构造函数，处理主窗口关闭
        /// </summary>
        static ShapeInfoBarManager()
        {
            // The static constructor runs on first use of the class, so
            // Application.Current.MainWindow must already exist; closing that window also closes
            // the bar.
            Application.Current.MainWindow.Closed += (s, e) =>
            {
                CloseWindow();
            };
        }
        /// <summary>
        /// 显示虚线编辑工具
        /// </summary>
        public static void CreateWindow()
        {
            // An existing bar is reused rather than replaced.
            if (_shapeInfoBar != null)
            {
                return;
            }
            _shapeInfoBar = new ShapeInfoBar() { Owner = Application.Current.MainWindow };
        }

        /// <summary>
        /// 将工具置顶至点
        /// </summary>
        /// <param name="point"></param>
        public static void SetLocation(Point point)
        {
            if (_shapeInfoBar == null)
            {
                CreateWindow();
            }
            _shapeInfoBar.SetLocation(point);
        }

        public static void SetText(string text)
        {
            if (_shapeInfoBar == null)
            {
                CreateWindow();
            }
            _shapeInfoBar.InfoText = text;
        }

        /// <summary>
        /// 隐藏工具
        /// </summary>
        public static void HideWindow()
        {
            _shapeInfoBar?.HideWindow();
        }

        /// <summary>
        /// 关闭工具
        /// </summary>
        public static void CloseWindow()
        {
            _shapeInfoBar?.Close();
            // Cleared after closing so a later SetLocation or SetText creates a new window.
            _shapeInfoBar = null;
        }
    }
}
