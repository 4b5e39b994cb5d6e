/*
 * Manages a single ShapeInfoBar window that shows shape info text and is owned by the main window.
 * Each setter creates the window if it is absent. HideWindow keeps the window for reuse, while
 * CloseWindow discards it so the next call builds a new one.
 */
using Sytazo.Windows.Localization;
using System;
using System.Windows;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    /// <summary>
    /// ShapeInfoBar的Windows管理类，该类用于管理ShapeInfoBar窗口，并可以操作其属性
    /// </summary>
    public static class ShapeInfoBarManager
    {
        private static ShapeInfoBar infoBar;
        /// <summary>
        /// Runs on first use of the class, so Application.Current.MainWindow must already exist;
        /// the bar is then closed together with the main window.
        /// </summary>
        static ShapeInfoBarManager()
        {
            Application.Current.MainWindow.Closed += (s, e) => { CloseWindow(); };
        }

        /// <summary>
        /// 创建InfoBar窗口
        /// </summary>
        public static void CreateWindow()
        {
            if (infoBar != null)
            {
                return;
            }

            infoBar = new ShapeInfoBar();
            infoBar.Owner = Application.Current.MainWindow;
        }

        /// <summary>
        /// 设置InfoBar位置
        /// </summary>
        /// <param name="point">InfoBar位置</param>
        public static void SetLocation(Point point)
        {
            if (infoBar == null)
            {
                CreateWindow();
            }
            infoBar.SetLocation(point);
        }

        /// <summary>
        /// 设置InfoBar显示的内部文本内容
        /// </summary>
        public static void SetText(string text)
        {
            if (infoBar == null)
            {
                CreateWindow();
            }
            infoBar.InfoText = text;
        }

        /// <summary>
        /// 设置InfoBar显示的内部文本内容
        /// </summary>
        public static void SetBarText(int angle, int length)
        {
            if (infoBar == null)
            {
                CreateWindow();
            }

            // Only the magnitude of the angle is shown, so -30 and 30 both read as 30; the labels
            // come from localized resources.
            infoBar.InfoText = $"{Lang.Get("Lang.Shapes.Angle")}:{Math.Abs(angle)} {Lang.Get("Lang.Shapes.Length")}:{length}";
        }

        /// <summary>
        /// 隐藏窗口
        /// </summary>
        public static void HideWindow()
        {
            infoBar?.HideWindow();
        }

        /// <summary>
        /// 关闭窗口，关闭窗口时将清理infoBar变量
        /// </summary>
        public static void CloseWindow()
        {
            infoBar?.Close();
            // Clearing the field lets CreateWindow build a fresh window later.
            infoBar = null;
        }
    }
}
