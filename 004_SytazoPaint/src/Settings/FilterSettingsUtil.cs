/*
 * Extension methods that find, enable, disable and remove filters on a board's controller by type.
 * EnableFilter creates and registers a filter only when none of that type exists, so repeat calls
 * reuse the first match; DisableFilter does nothing when no filter of that type is found.
 */
using System;
using System.Linq;

namespace Sytazo.Paint.Settings
{
    public static class FilterSettingsUtil
    {
        public static T GetFilter<T>(this Board board) where T : Filter
        {
            return board.Controller.GetFilters().OfType<T>().FirstOrDefault();
        }
        internal static Predicate<ActiveModeFilter> DelegateTo(Func<Predicate<Mode>> delegated)
        {
            return filter =>
            {
                var predicate = delegated();
                // The predicate is fetched afresh on every call, and a null predicate allows any
                // mode.
                return predicate == null || predicate(filter.CurrentMode);
            };
        }
        public static T EnableFilter<T>(this Board board) where T : Filter, new()
        {
            var filter = board.GetFilter<T>();
            if (filter == null)
            {
                filter = new T();
                board.Controller.AddFilter(filter);
            }
            if (!filter.IsEnabled)
            {
                filter.IsEnabled = true;
            }
            return filter;
        }
        public static void DisableFilter<T>(this Board board) where T : Filter
        {
            var filter = board.GetFilter<T>();
            if (filter != null)
            {
                filter.IsEnabled = false;
            }
        }
        public static void RemoveFilter<T>(this Board board) where T : Filter
        {
            // ToList takes a snapshot of the matches, so removing them does not change the
            // sequence being enumerated; each filter is disabled before it is removed.
            foreach (var filter in board.Controller.GetFilters().OfType<T>().ToList())
            {
                filter.IsEnabled = false;
                board.Controller.RemoveFilter(filter);
            }
        }
    }
}
