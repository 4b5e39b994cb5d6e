/*
 * Keeps a Board's zoom (ContentScale) and pan (ContentOffset) either shared across all slides or
 * per slide. Switching to independent mode subscribes OnCurrentSlideChanging. On each page change,
 * that handler stores the board's scale and offset on the old slide as attached properties and
 * loads the new slide's values into the board. GetScale, SetScale, GetOffset and SetOffset use the
 * board for the current slide or in dependent mode, and the slide's attached properties otherwise.
 * Each of them requires the slide's Parent to be a Board.
 */
using System.Diagnostics.Contracts;
using System.Windows;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Windows.Data;

namespace Sytazo.Paint
{
    /// <summary>
    /// 实现对页面缩放和偏移做依赖或者独立逻辑的控制
    /// </summary>
    public static class SlideLocation
    {
        //Attached property IsSlideIndependent,Description="If an slide's location is independent"
        internal static readonly DependencyProperty IsSlideIndependentProperty =
            DependencyProperty.RegisterAttached("IsSlideIndependent", typeof (bool), typeof (SlideLocation),
                new PropertyMetadata(default(bool), (s, e) =>
                {
                    // WPF calls this only when the value actually changes, so setting true twice
                    // does not subscribe the handler twice.
                    var board = s as Board;
                    if (board == null)
                    {
                        // Setting the property on any object other than a Board throws here.
                        throw new System.InvalidCastException("只能给Board类型的对象设置IsSlideIndependent属性");
                    }
                    if ((bool) e.NewValue)
                    {
                        board.CurrentSlideChanging += OnCurrentSlideChanging;
                    }
                    else
                    {
                        board.CurrentSlideChanging -= OnCurrentSlideChanging;
                    }
                }));

        internal static void SetIsSlideIndependent(Board board,bool value)
        {
            board.SetValue(IsSlideIndependentProperty, value);
        }

        internal static bool GetIsSlideIndependent(Board board)
        {
            return (bool) board.GetValue(IsSlideIndependentProperty);
        }

        private static void OnCurrentSlideChanging(object sender, RoutedPropertyChangedEventArgs<Slide> e)
        {
            Board board = null;
            // The board is found through whichever slide has a Parent, the old slide first; if
            // neither has one, this throws.
            if (e.OldValue?.Parent!=null)
            {
                board = GetBoard(e.OldValue);
            }
            else if (e.NewValue?.Parent!=null)
            {
                board = GetBoard(e.NewValue);
            }
            if (board == null)
            {
                throw new System.InvalidOperationException("切页过程中的OldSlide和NewSlide的Parent属性都不是Board，或者Parent都为Null。");
            }

            // The old slide's view is saved before the board takes the new slide's values; the
            // other order would store the new values on the old slide.
            if (e.OldValue != null)
            {
                e.OldValue.SetValue(SlideScaleProperty, board.ContentScale);
                e.OldValue.SetValue(SlideOffsetProperty, board.ContentOffset);
            }
            if (e.NewValue != null)
            {
                // A slide never stored in this mode gets the auto-fit scale (or 1) and a zero
                // offset.
                board.ContentScale = GetSlideActualScale(e.NewValue);
                board.ContentOffset = (Vector)e.NewValue.GetValue(SlideOffsetProperty);
            }
        }

        //Attached property SlideScale,Description="zooming rate of this slide"
        internal static readonly DependencyProperty SlideScaleProperty =
            DependencyProperty.RegisterAttached("SlideScale", typeof (double), typeof (SlideLocation),
                new PropertyMetadata(1.0));

        internal static void SetSlideScale(Slide element, double value)
        {
            element.SetValue(SlideScaleProperty, value);
        }

        internal static double GetSlideScale(Slide element)
        {
            return (double) element.GetValue(SlideScaleProperty);
        }

        /// <param name="slide">如果参数非当前页，返回值可能有误差，因为存的是自动适应时的滩外缩放，和实际值(布局缩放倍数*自动适应时的滩外缩放)有差异</param>
        internal static double GetSlideActualScale(Slide slide)
        {
            var board = GetBoard(slide);
            // For the current slide, the board holds the live value.
            if (board.CurrentSlide.Equals(slide))
            {
                return board.ContentScale;
            }
            // No local value means nothing was stored yet, so the viewbox auto-fit factor is used,
            // or 1 when there is no viewbox.
            if (slide.ReadLocalValue(SlideScaleProperty).Equals(DependencyProperty.UnsetValue))
            {
                return board.Viewbox?.AutoFitScaleFactor ?? 1;
            }
            return (double)slide.GetValue(SlideScaleProperty);
        }

        //Attached property SlideOffset,Description="accumulated offset of this slide."
        internal static readonly DependencyProperty SlideOffsetProperty =
            DependencyProperty.RegisterAttached("SlideOffset", typeof (Vector), typeof (SlideLocation),
                new PropertyMetadata(default(Vector)));

        internal static void SetSlideOffset(DependencyObject element, Vector value)
        {
            element.SetValue(SlideOffsetProperty, value);
        }

        internal static Vector GetSlideOffset(DependencyObject element)
        {
            return (Vector) element.GetValue(SlideOffsetProperty);
        }

        /// <summary>
        /// Setting true attaches OnCurrentSlideChanging to the board through the property callback.
        /// </summary>
        public static void SwitchToIndependentLocation([NotNull] Board board)
        {
            if (board == null)
            {
                throw new System.ArgumentNullException(nameof(board));
            }
            board.SetValue(IsSlideIndependentProperty, true);
        }

        /// <summary>
        /// Setting false detaches the handler; values already stored on slides remain.
        /// </summary>
        public static void SwitchToDependentLocation([NotNull] Board board)
        {
            if (board == null)
            {
                throw new System.ArgumentNullException(nameof(board));
            }
            board.SetValue(IsSlideIndependentProperty, false);
        }

        public static double GetScale(Slide slide)
        {
            var board = GetBoard(slide);
            // In dependent mode every slide shares the board's scale.
            if (!IsSlideIndependent(board))
            {
                return board.ContentScale;
            }
            if (board.CurrentSlide.Equals(slide))
            {
                return board.ContentScale;
            }
            // A non-current slide in independent mode reads its stored scale, or the auto-fit
            // scale if none was stored.
            return GetSlideActualScale(slide);
        }

        public static void SetScale(Slide slide, double scale)
        {
            var board = GetBoard(slide);
            if (!IsSlideIndependent(board))
            {
                board.ContentScale = scale;
            }
            else
            {
                if (board.CurrentSlide.Equals(slide))
                {
                    board.ContentScale = scale;
                }
                else
                {
                    // The scale is stored on the slide and applied to the board when the slide
                    // becomes current.
                    slide.SetValue(SlideScaleProperty, scale);
                }
            }
        }

        public static Vector GetOffset(Slide slide)
        {
            var board = GetBoard(slide);
            if (!IsSlideIndependent(board))
            {
                return board.ContentOffset;
            }
            if (board.CurrentSlide.Equals(slide))
            {
                return board.ContentOffset;
            }
            // Unlike scale, there is no fallback here: an offset never stored reads as the default
            // zero vector.
            return (Vector)slide.GetValue(SlideOffsetProperty);
        }

        public static void SetOffset(Slide slide, Vector offset)
        {
            var board = GetBoard(slide);
            if (!IsSlideIndependent(board))
            {
               board.ContentOffset = offset;
            }
            else
            {
                if (board.CurrentSlide.Equals(slide))
                {
                    board.ContentOffset = offset;
                }
                else
                {
                    slide.SetValue(SlideOffsetProperty, offset);
                }
            }
        }

        private static bool IsSlideIndependent(Board board)
        {
            return GetIsSlideIndependent(board);
        }

        [NotNull]
        private static Board GetBoard([NotNull] Slide slide)
        {
            // Throws ArgumentNullException for a null slide, and InvalidCastException when the
            // slide has no Parent or its Parent is not a Board.
            if (slide == null)
            {
                throw new System.ArgumentNullException(nameof(slide));
            }
            if (slide.Parent == null)
            {
                throw new System.InvalidCastException("Slide.Parent不能为空");
            }
            var board = slide.Parent as Board;
            if (board == null)
            {
                throw new System.InvalidCastException($"当前Slide.Parent不是{typeof(Board)}类型，而是{slide.Parent.GetType()}类型");
            }
            return board;
        }
    }
}
