using System.Windows;

namespace Sytazo.Paint.Features;

internal static class FreezableExtensions
{
    /// <summary>
    /// Freezes the object when it can be frozen and returns it, so a shared pen or brush can be
    /// built and frozen in one expression.
    /// </summary>
    public static T MakeFreeze<T>(this T freezable) where T : Freezable
    {
        if (freezable.CanFreeze)
        {
            freezable.Freeze();
        }

        return freezable;
    }
}
