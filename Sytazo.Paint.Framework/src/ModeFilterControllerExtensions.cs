/*
 * Switches a filter on once its slide has loaded. If the slide is already loaded, this happens at
 * once. Otherwise a one-shot Loaded handler does it, and that handler is cancelled if the owning
 * board changes its current slide first.
 */
using System.Windows;

namespace Sytazo.Paint.Framework
{
    internal static class ModeFilterControllerExtensions
    {
        /// <summary>
        /// 登记一个过滤器控制器在控件加载时开启过滤器
        /// </summary>
        internal static void SwitchOnWhenLoaded(this Filter filter)
        {
            var slide = filter.CurrentSlide;
            if (slide == null)
                return;
            if (slide.IsLoaded)
            {
                filter.SwitchOn();
                return;
            }
            // Each handler unsubscribes both handlers, so whichever fires first leaves nothing
            // attached to the slide or the board.
            slide.Loaded += OnSlideLoaded;
            if (!(slide.Parent is Board parent))
                return;
            parent.CurrentSlideChanging += OnCurrentSlideChanging;
            return;

            void OnSlideLoaded(object sender, RoutedEventArgs e)
            {
                slide.Loaded -= OnSlideLoaded;
                if (slide.Parent is Board board)
                    board.CurrentSlideChanging -= OnCurrentSlideChanging;
                // This skips a second SwitchOn when the filter was turned on elsewhere while it
                // waited for Loaded.
                if (!filter.IsOn)
                    filter.SwitchOn();
            }

            void OnCurrentSlideChanging(object sender, RoutedPropertyChangedEventArgs<Slide> e)
            {
                slide.Loaded -= OnSlideLoaded;
                if (!(slide.Parent is Board parent))
                    return;
                parent.CurrentSlideChanging -= OnCurrentSlideChanging;
            }
        }
    }
}
