/*
 * Provides an attached bool property that, when set to true on a Window, subscribes to that
 * window's Closing event so its owner is activated as the window closes. The property-changed
 * callback does the subscription. Setting the property to false, or setting it on anything other
 * than a Window, throws.
 */
using System;
using Sytazo.Core;
using Animation = System.Windows.Media.Animation;
using System.Runtime.InteropServices;
using System.Windows;

namespace Sytazo.Windows;

/// <summary>
/// 此Window下的常见错误修复类
/// </summary>
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Unicode)]
[Obsolete("请使用SafeWindow")]
public class WindowBugExtensions
{
    /// <summary>
    /// 修复在窗口身上设置此属性成true，用于修复ShowDialog启动的窗口，在IDE里面拖动到二级屏幕，会导致关闭后切换到其他应用程序的情况
    /// </summary>
    public static readonly DependencyProperty ShouldFixProperty =
        DependencyProperty.RegisterAttached("ShouldFix", typeof(bool), typeof(WindowBugExtensions),
                                            new PropertyMetadata(false,
                                                                 new PropertyChangedCallback(PropertyChangedCallback)));

    private static void PropertyChangedCallback(DependencyObject s, DependencyPropertyChangedEventArgs e)
    {
        // Design-time windows return before any check, so the designer neither throws nor hooks
        // events.
        if(s.IsDesignTimeWindow())
            return;
        if(e.NewValue is bool b)
        {
            if(!b)
            {
                // Only true is accepted; setting false throws, and a handler that was already
                // added stays attached.
                throw new ArgumentException("你在逗我，不需要修复还设置");
            }

            if(s is Window window)
            {
                FixShowAnotherAppWhenCloseDialogWindow(window);
            }
            else
            {
                // The exception's parameter name is the property name, which is ShouldFix here.
                throw new ArgumentException("你在逗我，这个值只可以设置在Window，不能设置在其他的属性", e.Property?.Name);
            }
        }
    }
    
    /// <summary>
    /// 目前的问题是，在IDE里面拖动到二级屏幕，会导致关闭后切换到其他应用程序的情况
    /// </summary>
    /// <param name="window"></param>
    private static void FixShowAnotherAppWhenCloseDialogWindow(Window window)
    {
        window.Closing += (s, e) =>
        {
            // Activating the owner during Closing, while this window still exists, hands focus
            // back to it. A window with no Owner does nothing.
            window.Owner?.Activate();
        };
    }

    public static void SetShouldFix(DependencyObject element, bool value)
    {
        element.SetValue(ShouldFixProperty, value);
    }

    public static bool GetShouldFix(DependencyObject element)
    {
        var data = element.GetValue(ShouldFixProperty);
        // Any value that is not a bool reads as false.
        return data is bool b && b;
    }
}
