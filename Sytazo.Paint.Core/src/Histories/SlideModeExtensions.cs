/*
 * Tells whether a slide's board is currently in a given mode; a slide with no board is in no mode.
 */
using Sytazo.Paint.Histories;

namespace Sytazo.Paint.Histories
{
    internal static class SlideModeExtensions
    {
        public static bool IsIn<T>(this Slide slide)
            where T : Mode
        {
            if (slide.ParentBoard == null)
                return false;

            // Exact type comparison, so a mode derived from T does not count.
            return slide.ParentBoard.Mode.GetType() == typeof(T);
        }
    }
}
