/*
 * Picks a text brush that contrasts with a control's background. GetBackgroundReversedBrush asks
 * GetBackgroundAverageColor for the background colour. That method returns a solid brush's colour
 * directly. Otherwise it turns the brush into a 32×18 image through ToImageSource, maps the
 * optional bounds onto that image and averages its pixels with GetAverageColor. The luma of the
 * result, from GetColorBrightnessLevel, then decides between black and white.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Sytazo.Windows.Media.Imaging;

namespace Sytazo.DordaVan.Helper;

public static class BrushExtensions
{
    /// <summary>
    /// Returns 0.0 to 1.0 using the Rec. 601 luma weights, so green counts most: white gives 1.0
    /// and pure red (255,0,0) gives 0.299.
    /// </summary>
    public static double GetColorBrightnessLevel(Color color)
    {
        return (0.299 * color.R + 0.587 * color.G + 0.114 * color.B) / 255.0;
    }

    public static Color GetAverageColor(BitmapSource bitmap, Int32Rect sourceRect = default)
    {
        // A default Int32Rect is all zeros, which here means "use the whole bitmap".
        if (sourceRect == default)
        {
            sourceRect = new Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight);
        }

        // An empty bitmap also ends up here, because the whole-bitmap default then has zero size.
        if (sourceRect.Width <= 0 || sourceRect.Height <= 0)
        {
            throw new ArgumentException("区域的宽度或者高度不能为 0。", nameof(sourceRect));
        }

        var width = bitmap.PixelWidth;
        var height = bitmap.PixelHeight;

        // Converting to Bgra32 gives four bytes per pixel in blue, green, red, alpha order, which
        // the indices in the loop rely on; the stride passed to CopyPixels is one row of the
        // copied region.
        var formatConvertedBitmap = new FormatConvertedBitmap(bitmap, PixelFormats.Bgra32, null, 0);
        var pixelData = new byte[width * height * 4];
        formatConvertedBitmap.CopyPixels(sourceRect, pixelData, sourceRect.Width * 4, 0);

        var avgR = 0;
        var avgG = 0;
        var avgB = 0;
        var avgA = 0;

        for (var i = 0; i < pixelData.Length; i += 4)
        {
            avgA += pixelData[i + 3]; // alpha
            avgR += pixelData[i + 2]; // red
            avgG += pixelData[i + 1]; // green
            avgB += pixelData[i];     // blue
        }

        var totalPixels = sourceRect.Width * sourceRect.Height;

        // Integer division truncates, so two pixels with red 255 and 0 average to 127.
        avgA = avgA / totalPixels;
        avgR = avgR / totalPixels;
        avgG = avgG / totalPixels;
        avgB = avgB / totalPixels;

        return Color.FromArgb((byte)avgA, (byte)avgR, (byte)avgG, (byte)avgB);
    }

    public static Color GetBackgroundAverageColor(this Control control, Rect bounds = default)
    {
        // A control with no background yields Transparent (all channels 0), which
        // GetBackgroundReversedBrush treats as dark.
        if (control.Background is null)
        {
            return Colors.Transparent;
        }

        // A solid brush needs no sampling, so bounds are ignored here.
        if (control.Background is SolidColorBrush solidBackground)
        {
            return solidBackground.Color;
        }

        // The brush is sampled as a 32×18 image, and this rectangle is that image's area, used
        // below to keep the sample region inside it.
        var background = new Int32Rect(0, 0, 32, 18);
        Int32Rect target;
        if (bounds != default)
        {
            // Uses ActualWidth and ActualHeight, which are set by layout whether or not the size
            // is explicit.
            double scaleX = 32.0 / control.ActualWidth;
            double scaleY = 18.0 / control.ActualHeight;

            // Bounds are scaled from control units into the 32×18 image; for example, a 320×180
            // control with bounds (300,0,40,20) gives a scale of 0.1 and a target of (30,0,4,2).
            target = new Int32Rect((int)(bounds.X * scaleX), (int)(bounds.Y * scaleY),
                                   (int)(bounds.Width * scaleX), (int)(bounds.Height * scaleY));

            // A minimum 4×3 region keeps tiny bounds from sampling almost nothing; in the example
            // the height grows from 2 to 3.
            if (target.Width < 4)
            {
                target.Width = 4;
            }

            if (target.Height < 3)
            {
                target.Height = 3;
            }

            int xOffset = 0, yOffset = 0;

            // Shifts the region back inside the image without resizing it; in the example 30+4
            // exceeds 32, so xOffset is -2 and X becomes 28.
            if (target.X < background.X)
            {
                xOffset = background.X - target.X;
            }
            else if (target.X + target.Width > background.X + background.Width)
            {
                xOffset = (background.X + background.Width) - (target.X + target.Width);
            }

            if (target.Y < background.Y)
            {
                yOffset = background.Y - target.Y;
            }
            else if (target.Y + target.Height > background.Y + background.Height)
            {
                yOffset = (background.Y + background.Height) - (target.Y + target.Height);
            }

            // 将目标矩形移动到背景内
            target.X += xOffset;
            target.Y += yOffset;
        }
        else
        {
            // With no bounds, the whole sampled image is averaged.
            target = default;
        }



        var source = control.Background.ToImageSource(new Size(32, 18), 96, 96);

        return BrushExtensions.GetAverageColor(source, target);
    }

    public static Brush GetBackgroundReversedBrush(this Control control, Rect bounds = default)
    {
        var bgColor = GetBackgroundAverageColor(control, bounds);
        var brightness = BrushExtensions.GetColorBrightnessLevel(bgColor);

        // A brightness of exactly 0.5 counts as dark and gets white.
        return brightness > 0.5 ? Brushes.Black : Brushes.White;
    }
}
