using System.Windows.Media;

namespace Sytazo.Paint.Features.Elements.Shapes;

/// <summary>
/// Reads a brush's text form ("#AARRGGBB" for a solid brush) to tell a missing or fully
/// transparent colour, or pure white, from any other brush.
/// </summary>
internal static class ColorHelper
{
    /// <summary>
    /// No text and a colour with zero alpha count as no colour; a brush that is not a plain
    /// colour (a gradient or image brush) does not.
    /// </summary>
    public static bool IsNoColor(string color)
    {
        if (string.IsNullOrWhiteSpace(color))
        {
            return true;
        }

        return TryParse(color, out var value) && value.A == 0;
    }

    public static bool IsWhiteColor(string color)
    {
        return TryParse(color, out var value) && value == Colors.White;
    }

    private static bool TryParse(string text, out Color color)
    {
        try
        {
            color = (Color)ColorConverter.ConvertFromString(text);
            return true;
        }
        catch (FormatException)
        {
            color = default;
            return false;
        }
        catch (NotSupportedException)
        {
            color = default;
            return false;
        }
    }
}
