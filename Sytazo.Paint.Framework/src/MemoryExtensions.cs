/*
 * Extension methods that temporarily reload the visual content of a slide, or of one element on a
 * slide, through FlexibleImage. The scale comes from the Board that hosts the slide. GetSlideScale
 * supplies that scale, and every caller falls back to 1 when it yields null. The
 * UseReloadedElements overloads hold the disposable returned by FlexibleImage.ReloadAllTemporarily
 * while a callback runs and dispose it when the callback returns or throws.
 */
using Sytazo.Windows.Media;
using System;

namespace Sytazo.Paint.Framework
{
    // 此静态类是对内存方面管理的扩展
    public static class MemoryExtensions
    {
        #region 重载内存（按页面）
        /// <summary>
        /// With the default mode GetSlideScale returns null, so the scale passed on is 1. Only an
        /// explicitly chosen other mode looks up the board's ContentScale.
        /// </summary>
        public static void ReloadElements(this Slide slide, ReloadMode reloadMode = ReloadMode.OnlyVisualElementExceptLazy)
        {
            var scale = GetSlideScale(slide, reloadMode) ?? 1;
            slide.ReloadElements(scale, reloadMode);
        }
        public static void ReloadElement(this Element element, ReloadMode reloadMode = ReloadMode.OnlyVisualElementExceptLazy)
        {
            // An element that belongs to no slide is left untouched; nothing is reloaded for it.
            var slide = Slide.GetSlide(element);
            if (slide is null)
            {
                return;
            }
            var scale = GetSlideScale(slide, reloadMode) ?? 1;
            FlexibleImage.ReloadAllTemporarily(element, scale, reloadMode);
        }
        public static void ReloadElements(this Slide slide, double scale, ReloadMode reloadMode = ReloadMode.OnlyVisualElementExceptLazy)
        {
            FlexibleImage.ReloadAllTemporarily(slide, scale, reloadMode);
        }

        public static void UseReloadedElements(this Slide slide, Action action)
        {
            // The scale is looked up with OnlyVisualElement so the board's ContentScale is used,
            // while the reload itself still runs in OnlyVisualElementExceptLazy mode; the other
            // overloads without a scale do the same.
            var scale = GetSlideScale(slide, ReloadMode.OnlyVisualElement) ?? 1;
            slide.UseReloadedElements(scale, action);
        }
        public static void UseReloadedElements(this Slide slide, double scale, Action action)
        {
            // The using block disposes the reload result even if the action throws.
            using (FlexibleImage.ReloadAllTemporarily(slide, scale, ReloadMode.OnlyVisualElementExceptLazy))
                action();
        }
        public static void UseReloadedElements(this Slide slide, Action<Slide> action)
        {
            var scale = GetSlideScale(slide, ReloadMode.OnlyVisualElement) ?? 1;
            slide.UseReloadedElements(scale, action);
        }
        public static void UseReloadedElements(this Slide slide, double scale, Action<Slide> action)
        {
            using (FlexibleImage.ReloadAllTemporarily(slide, scale, ReloadMode.OnlyVisualElementExceptLazy))
                action(slide);
        }
        public static T UseReloadedElements<T>(this Slide slide, Func<T> func)
        {
            var scale = GetSlideScale(slide, ReloadMode.OnlyVisualElement) ?? 1;
            return slide.UseReloadedElements(scale, func);
        }
        public static T UseReloadedElements<T>(this Slide slide, double scale, Func<T> func)
        {
            using (FlexibleImage.ReloadAllTemporarily(slide, scale, ReloadMode.OnlyVisualElementExceptLazy))
                return func();
        }
        public static T UseReloadedElements<T>(this Slide slide, Func<Slide, T> func)
        {
            var scale = GetSlideScale(slide, ReloadMode.OnlyVisualElement) ?? 1;
            return slide.UseReloadedElements(scale, func);
        }
        public static T UseReloadedElements<T>(this Slide slide, double scale, Func<Slide, T> func)
        {
            using (FlexibleImage.ReloadAllTemporarily(slide, scale, ReloadMode.OnlyVisualElementExceptLazy))
                return func(slide);
        }
        #endregion

        #region 重新呈现（按页面）
        public static void RefreshFlexibleImageRendering(this Slide slide)
            => FlexibleImage.RenderAllManually(slide);
        #endregion

        #region 辅助方法
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        private static double? GetSlideScale(Slide slide, ReloadMode reloadMode = ReloadMode.OnlyVisualElement)
        {
            // This mode opts out of board scaling: returning null makes every caller use a scale
            // of 1.
            if (reloadMode==ReloadMode.OnlyVisualElementExceptLazy)
            {
                return default;
            }
            // A slide that is not directly parented by a Board, including one with no parent, has
            // no scale to report.
            if (slide.Parent is not Board board)
            {
                return default;
            }
            return board.ContentScale;
        }
        #endregion
    }
}
