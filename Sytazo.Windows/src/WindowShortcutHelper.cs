/*
 * Uses the attached bool AltF4Enabled, which defaults to true, to decide whether a window swallows
 * Alt+F4. Setting it from XAML goes through the change callback, and setting it from code goes
 * through SetAltF4Enabled. Both paths end up adding or removing a PreviewKeyDown handler that
 * marks Alt+F4 as handled.
 */
using Sytazo.Diagnostics.Annotations;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using WinForms = System.Windows.Forms;

namespace Sytazo.Windows
{
    /// <summary>
    /// 提供窗体快捷方式辅助属性
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Unicode)]
    public class WindowShortcutHelper : DependencyObject
    {
        #region 共享属性

        /// <summary>
        /// 标识 <c>AltF4Enabled</c> 附加属性。此字段为只读。
        /// </summary>
        public static readonly DependencyProperty AltF4EnabledProperty = DependencyProperty.RegisterAttached
        (
            "AltF4Enabled",
            typeof(bool),
            typeof(WindowShortcutHelper),
            new PropertyMetadata(true, OnPropertyChangedCallback)
        );

        #endregion

        #region 共享方法

        private static void OnPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // 检查目标依赖属性是否为 Window。
            if (!(d is Window window)) return;
            // 获取新的属性值。
            bool value = (bool)e.NewValue;
            // Routes values set from XAML through the same subscription logic; SetValue with the
            // unchanged value raises no further change, so the callback does not loop.
            SetAltF4Enabled(window, value);
        }

        /// <summary>
        /// 设置一个值，该值指示是否启用 Alt + F4 快捷键。
        /// </summary>
        /// <param name="window">目标控件。</param>
        /// <param name="value"><see langword="true"/> 表示启用， <see langword="false"/> 则相反。</param>
        /// <exception cref="ArgumentNullException"><paramref name="window"/> 为 <see langword="null"/>。</exception>
        public static void SetAltF4Enabled([NotNull] Window window, bool value)
        {
            if (window == null) throw new ArgumentNullException(nameof(window));
            window.SetValue(AltF4EnabledProperty, value);
            if (!value)
            {
                // Removing before adding keeps at most one subscription, so setting false
                // repeatedly still runs the handler once per key press.
                window.PreviewKeyDown -= Window_PreviewKeyDown;
                window.PreviewKeyDown += Window_PreviewKeyDown;
            }
            else
                window.PreviewKeyDown -= Window_PreviewKeyDown;
        }

        /// <summary>
        /// 获取一个值，该值指示是否启用 Alt + F4 快捷键。
        /// </summary>
        /// <param name="window">目标控件。</param>
        /// <returns><see langword="true"/> 表示启用， <see langword="false"/> 则相反。</returns>
        public static bool GetAltF4Enabled([NotNull] Window window)
        {
            if (window == null) throw new ArgumentNullException(nameof(window));
            object value = window.GetValue(AltF4EnabledProperty);
            return value is bool b ? b : false;
        }

        private static void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Alt is read from the WinForms global modifier state; while Alt is held, WPF reports
            // F4 in SystemKey rather than Key. Marking the press handled in this tunneling stage
            // keeps it from reaching the window's later key processing.
            if ((WinForms.Control.ModifierKeys & WinForms.Keys.Alt) == WinForms.Keys.Alt && e.SystemKey == Key.F4)
                e.Handled = true;
        }

        #endregion
    }
}
