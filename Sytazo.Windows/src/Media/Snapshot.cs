using System.Drawing;
using System.Runtime.InteropServices;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Windows.Mathematics;
using Sytazo.Windows.Media.Imaging;
using Image = System.Drawing.Image;

namespace Sytazo.Windows.Media;

// Inside the namespace, so that Win32 means the Native class and not the Sytazo.Windows.Win32 namespace.
using Sytazo.Windows.Native;

/// <summary>
///     快照工具
/// </summary>
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Unicode)]
public static class Snapshot
{
    /// <summary>
    ///     Take a snapshot from current element.
    /// </summary>
    /// <param name="element"></param>
    /// <returns></returns>
    public static BitmapSource Take(this Visual element)
    {
        return element.ToImageSource();
    }

    /// <summary>
    ///     Take a snapshot from element which is invisible.
    /// </summary>
    /// <param name="element"></param>
    /// <returns></returns>
    public static BitmapSource TakeWhileNotOnVisualTree(this UIElement element)
    {
        // Measuring with infinite space lets an element that is not in a visual tree report its
        // natural size, which Arrange and the render target then use.
        element.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));

        element.Arrange(new System.Windows.Rect(new System.Windows.Point(), element.DesiredSize));

        // The render target's pixel size truncates the desired size, so 100.7 becomes 100.
        var b = new RenderTargetBitmap((int)element.DesiredSize.Width, (int)element.DesiredSize.Height,
            96, 96, System.Windows.Media.PixelFormats.Pbgra32);
        b.Render(element);

        var img = new BitmapImage();
        img.BeginInit();
        // Decode size is the arranged size scaled by system DPI, e.g. 200 wide at factor 1.5
        // decodes to 300 pixels, although the render itself is at 96 DPI.
        img.DecodePixelWidth = (int)(element.DesiredSize.Width * Dpi.System.FactorX);
        img.DecodePixelHeight = (int)(element.DesiredSize.Height * Dpi.System.FactorY);

        img.StreamSource = b.ToMemoryStream();
        img.EndInit();
        return img;
    }

    /// <summary>
    ///     Take a snapshot from current visual.
    /// </summary>
    /// <param name="visual"></param>
    /// <param name="size"></param>
    /// <returns></returns>
    public static BitmapSource Take(this Visual visual, System.Windows.Size size)
    {
        // Only a FrameworkElement that is not yet loaded is laid out here, to the requested size;
        // loaded elements keep their current layout.
        if (visual is FrameworkElement { IsLoaded: false } element)
        {
            element.Measure(size);
            element.Arrange(new System.Windows.Rect(size));
        }

        return visual.ToImageSource(size);
    }

    /// <summary>
    ///     Screenshots the specified x.基于坐标
    /// </summary>
    /// <param name="x">The x.</param>
    /// <param name="y">The y.</param>
    /// <param name="width">The width.</param>
    /// <param name="height">The height.</param>
    /// <returns></returns>
    public static BitmapSource Take(double x, double y, double width, double height)
    {
        // 获得桌面窗口句柄
        var hwndDesktop = Win32.GetDesktopWindow();

        // 获得桌面 DC
        var hdcWindow = Win32.GetWindowDC(hwndDesktop);

        // 建立一个兼容设备上下文
        var hdc = Win32.CreateCompatibleDC(hdcWindow);

        // 创建位图
        var hBitmap = Win32.CreateCompatibleBitmap(hdcWindow, (int)width, (int)height);

        // The bitmap must be selected into the memory DC before BitBlt so the copy lands in it;
        // the previous object is kept so it can be restored before deletion.
        var hOldObject = Win32.SelectObject(hdc, hBitmap);

        // 位图实际输出到设备上下文
        Win32.BitBlt(hdc, 0, 0, (int)width, (int)height, hdcWindow, (int)x, (int)y,
            CopyPixelOperation.SourceCopy | CopyPixelOperation.CaptureBlt);

        // The GDI+ image is built before the bitmap handle is deleted below; FromHbitmap copies
        // the pixels, so the handle can then be freed.
        using var image = Image.FromHbitmap(hBitmap);

        // The original object is restored first, because a bitmap still selected into a DC should
        // not be deleted.
        Win32.SelectObject(hdc, hOldObject);

        // 删除位图对象
        Win32.DeleteObject(hBitmap);

        // 删除对象上下文
        Win32.DeleteDC(hdc);

        // 释放设备上下文
        Win32.ReleaseDC(hwndDesktop, hdcWindow);
        return image.ToImageSource();
    }


    /// <summary>
    ///     Screenshots the specified rect.
    /// </summary>
    /// <param name="rect">The rect.</param>
    /// <returns></returns>
    public static BitmapSource? Take(System.Windows.Rect rect)
    {
        // A width or height within 1e-05 of zero returns null instead of creating a zero-sized GDI
        // bitmap.
        if (Nearly.Equals(rect.Width, 0D, 1e-05) || Nearly.Equals(rect.Height, 0D, 1e-05)) return null;
        return Take(rect.X, rect.Y, rect.Width, rect.Height);
    }

    /// <summary>
    ///     Screenshots the specified rectangle.
    /// </summary>
    /// <param name="rectangle">The rectangle.</param>
    /// <returns></returns>
    public static BitmapSource? Take(Rectangle rectangle)
    {
        return Take(new System.Windows.Rect(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height));
    }

    /// <summary>
    ///     Screenshots the specified hWND.
    /// </summary>
    /// <param name="hwnd">The hWND.</param>
    /// <returns></returns>
    public static BitmapSource Take(nint hwnd)
    {
        var srcDeviceContext = Win32.GetWindowDC(hwnd);
        var dpiDeviceContext = Win32.CreateCompatibleDC(srcDeviceContext);
        // The window rectangle includes the frame, matching the whole-window DC from GetWindowDC,
        // so the copy starts at 0,0 of that DC.
        Win32.GetWindowRect(hwnd, out var rect);
        var width = rect.Right - rect.Left;
        var height = rect.Bottom - rect.Top;
        var b = Win32.CreateCompatibleBitmap(srcDeviceContext, width, height);
        var bmOld = Win32.SelectObject(dpiDeviceContext, b);
        Win32.BitBlt(dpiDeviceContext, 0, 0, width, height, srcDeviceContext, 0, 0,
            CopyPixelOperation.SourceCopy);
        // Selecting the old object back returns the captured bitmap, so b keeps pointing at it and
        // it is free to be deleted after conversion.
        b = Win32.SelectObject(dpiDeviceContext, bmOld);
        using var image = Image.FromHbitmap(b);
        Win32.DeleteObject(b);
        Win32.DeleteDC(dpiDeviceContext);
        Win32.ReleaseDC(hwnd, srcDeviceContext);
        return image.ToBitmapImage();
    }

    /// <summary>
    ///     Screenshots the specified window.
    /// </summary>
    /// <param name="window">The window.</param>
    /// <returns></returns>
    public static BitmapSource Take(System.Windows.Window window)
    {
        var hwnd = new System.Windows.Interop.WindowInteropHelper(window).Handle;
        return Take(hwnd);
    }

    /// <summary>
    ///     Screenshot the virtual screen.
    /// </summary>
    /// <returns></returns>
    [CanBeNull]
    public static BitmapSource TakeVirtualScreen()
    {
        try
        {
            // The virtual screen spans every monitor, and its left or top can be negative when a
            // monitor sits left of or above the primary one.
            return Take(new System.Windows.Rect(
                                                SystemParameters.VirtualScreenLeft, SystemParameters.VirtualScreenTop,
                                                SystemParameters.VirtualScreenWidth, SystemParameters.VirtualScreenHeight));
        }
        catch
        {
            return null;
        }
    }
}
