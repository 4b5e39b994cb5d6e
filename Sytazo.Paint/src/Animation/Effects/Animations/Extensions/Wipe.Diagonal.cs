/*
 * Defines diagonal wipe entrance and exit effects on top of WipeAnimation. The entrance can also
 * run part by part: when Sequence is ByParagraph and the board supplies a line adapter with at
 * least one part, InitializeStoryboard collapses the owner, puts a partial opacity-mask adorner on
 * the slide's outer layer and builds one staggered gradient wipe per part. OnCompleted then
 * removes that adorner and restores the owner's visibility. In the other cases the base
 * whole-element wipe is used, and Sequence round-trips through save data as its enum name.
 */
using System;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Linq;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;
using Sytazo.Paint.Framework.Partial;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions
{
    /// <summary>
    /// 擦除动画
    /// </summary>        
    public class DiagonalWipeInAnimation : WipeAnimation
    {
        /// <summary>
        /// 是否按段落动画
        /// </summary>
        private bool IsByParagraphAnimation => Sequence == AnimationSequence.ByParagraph;

        /// <summary>
        /// The visibility the owner had before the part-by-part path collapsed it. It is written
        /// only on that path and is written back in OnCompleted whenever Sequence is ByParagraph.
        /// </summary>
        private Visibility _ownerVisibility;

        /// <summary>
        /// The partial-mask adorner created for this element, so OnCompleted removes only that one.
        /// </summary>
        private AnimationPartialOpacityMaskAdorner? _partialMaskAdorner;

        #region DependencyProperties

        /// <summary>
        /// 动效方向
        /// </summary>
        [AnimationPropertyAttribute(AnimationProperty.Sequence)]
        public AnimationSequence? Sequence
        {
            // The setter raises a change notification on every set, even when the value is
            // unchanged. Initialize and SetSaveInfoData both go through it.
            get => _sequence;
            set
            {
                _sequence = value;
                OnPropertyChanged(nameof(Sequence));
            }
        }
        private AnimationSequence? _sequence;

        #endregion

        /// <summary>
        ///     基础过场动画类
        /// </summary>
        internal DiagonalWipeInAnimation()
        {
            Initialize();
        }
        
        /// <summary>
        ///     基础过场动画类
        /// </summary>
        public DiagonalWipeInAnimation(UIElement owner) : base(owner)
        {
            Initialize();
        }

        private void Initialize()
        {
            Effect = AnimationEffect.In;
            Orientation = AnimationOrientation.LeftTopToRightBottom;

            // Sequence becomes AsOneObject only when the owner is an Element whose slide has a
            // parent and the adapter lookup returns non-null; otherwise it stays null and the
            // part-by-part path is off. The slide and parent checks come first because
            // GetElementLineAdapter throws without them.
            if (Owner is Element element && Slide.GetSlide(element)?.Parent is not null && GetElementLineAdapter(element) is not null)
            {
                Sequence = AnimationSequence.AsOneObject;
            }
        }

        /// <summary>
        /// 获取元素行适配器
        /// </summary>
        private ElementLineAdapter GetElementLineAdapter([NotNull] Element element)
        {
            // Throws ArgumentNullException for null, and InvalidOperationException when the
            // element has no slide or the slide has no parent. The parent is cast to Board, so any
            // other parent type fails the cast.
            if (element is null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            return ElementPartAdapterManager.GetElementPartAdapterManager((Board)((Slide.GetSlide(element) ?? throw new InvalidOperationException("Can't find Slide")).Parent ?? throw new InvalidOperationException("Can't find Board")))
                .GetAdapterByElementType<ElementLineAdapter>(element);
        }
        
        /// <summary>
        /// 初始化「故事板」
        /// </summary>
        protected override void InitializeStoryboard()
        {
            // Other owners throw here instead of falling back to the base wipe.
            if (Owner is not Element ownerElement)
            {
                throw new ArgumentException($"Owner isn't element! Owner: {Owner?.GetType().FullName}");
            }

            Slide? slide = Slide.GetSlide(ownerElement);

            // Without a slide there is no layer for the adorner, so the whole-element wipe below
            // is used.
            if (slide is not null)
            {
                ElementLineAdapter? elementLineAdapter = GetElementLineAdapter(ownerElement);

                if (IsByParagraphAnimation && elementLineAdapter is not null)
                {
                    // 获取部分标注集合
                    ElementPartialData elementPartColl = elementLineAdapter.GetPartCollection(ownerElement);

                    // With no parts there is nothing to wipe piece by piece, so execution falls
                    // through to the whole-element wipe.
                    if (elementPartColl.Rect.Count > 0)
                    {
                        _ownerVisibility = ownerElement.Visibility;
                        // The owner stays collapsed while the adorner shows its parts, and
                        // OnCompleted writes back the visibility saved just above.
                        ownerElement.Visibility = Visibility.Collapsed;
                        AnimationPartialOpacityMaskAdorner animationPartialOpacityMaskAdorner = new(ownerElement, slide, elementPartColl);
                        slide.GetOuterLayer()?.Add(animationPartialOpacityMaskAdorner);
                        _partialMaskAdorner = animationPartialOpacityMaskAdorner;

                        InitializePartOpacityMaskStoryboard(animationPartialOpacityMaskAdorner, elementPartColl);
                        // Returning here skips base.InitializeStoryboard, so the base wipe and the
                        // per-part wipes never share the storyboard.
                        return;
                    }
                }
            }


            base.InitializeStoryboard();
        }

        /// <summary>
        /// 初始化「段落遮罩故事板」
        /// </summary>
        private void InitializePartOpacityMaskStoryboard(AnimationPartialOpacityMaskAdorner opacityMaskAdorner, ElementPartialData partialCollections)
        {
            var rectList = opacityMaskAdorner.GetAllPartOpacityMask;

            // In the four listed pairings of layout direction and orientation, such as
            // left-to-right text with a right-top-to-left-bottom wipe, the parts are replaced by
            // their ReverseAsEnumerable order before timing is assigned. Every other pairing keeps
            // the adorner's order.
            if (partialCollections.Direction == LayoutDirection.LeftToRight && Orientation == AnimationOrientation.RightTopToLeftBottom
                || partialCollections.Direction == LayoutDirection.RightToLeft && Orientation == AnimationOrientation.LeftTopToRightBottom
                || partialCollections.Direction == LayoutDirection.BottomToTop && Orientation == AnimationOrientation.LeftBottomToRightTop
                || partialCollections.Direction == LayoutDirection.TopToBottom && Orientation == AnimationOrientation.RightBottomToLeftTop)
            {
                rectList = rectList.ReverseAsEnumerable().ToList();
            }

            // Despite its name this holds milliseconds: the duration split evenly over the parts,
            // so 1000 ms over 4 parts gives 250 ms per part.
            double totalSeconds = Duration.TotalMilliseconds / opacityMaskAdorner.GetAllPartOpacityMask.Count;

            CustomStoryboard.Children.Clear();

            for (int i = 0; i < rectList.Count; i++)
            {
                Rectangle rectangle = rectList[i];

                // Each part gets its own brush and stops, so its animations affect only that
                // rectangle's mask.
                GradientStop gradientStop1 = new(Colors.White, 0.0);
                GradientStop gradientStop2 = new(Colors.Transparent, 0);
                LinearGradientBrush linearGradientBrush = new LinearGradientBrush();
                linearGradientBrush.GradientStops.Add(gradientStop1);
                linearGradientBrush.GradientStops.Add(gradientStop2);
                ApplyOrientation(linearGradientBrush);

                rectangle.OpacityMask = linearGradientBrush;

                // The white stop trails by 50 ms, which leaves a white-to-transparent band between
                // the two offsets as a soft edge. With 250 ms parts, part 2 moves its transparent
                // stop from 500 to 750 ms and its white stop from 550 to 800 ms, and the last part
                // finishes 50 ms after Duration.
                DoubleAnimation gradientAnimation1 = new()
                {
                    From = 0,
                    To = 1,
                    BeginTime = TimeSpan.FromMilliseconds(50 + totalSeconds * i),
                    Duration = TimeSpan.FromMilliseconds(totalSeconds),
                    AccelerationRatio = AccelerationRatio,
                    DecelerationRatio = DecelerationRatio
                };

                DoubleAnimation gradientAnimation2 = new()
                {
                    From = 0,
                    To = 1,
                    BeginTime = TimeSpan.FromMilliseconds(totalSeconds * i),
                    Duration = TimeSpan.FromMilliseconds(totalSeconds),
                    AccelerationRatio = AccelerationRatio,
                    DecelerationRatio = DecelerationRatio
                };

                Storyboard.SetTarget(gradientAnimation1, rectangle);
                // These paths index into the brush's GradientStops, so they depend on the add
                // order above: [0] is white and [1] is transparent.
                Storyboard.SetTargetProperty(gradientAnimation1, new PropertyPath("OpacityMask.GradientStops[0].Offset"));
                Storyboard.SetTarget(gradientAnimation2, rectangle);
                Storyboard.SetTargetProperty(gradientAnimation2, new PropertyPath("OpacityMask.GradientStops[1].Offset"));

                CustomStoryboard.Children.Add(gradientAnimation1);
                CustomStoryboard.Children.Add(gradientAnimation2);
            }
        }

        /// <summary>
        /// 动画完成后
        /// </summary>
        protected override void OnCompleted()
        {
            // Cleanup depends on the current Sequence. The adorner reference is cleared after
            // removal, so a second completion leaves the layer alone.
            if (IsByParagraphAnimation)
            {
                if (Owner is not Element ownerElement)
                {
                    throw new ArgumentException($"Owner isn't element! Owner: {Owner?.GetType().FullName}");
                }

                Slide? slide = Slide.GetSlide(ownerElement);

                AdornerLayer? adornerLayer = slide?.GetOuterLayer();
                // Removes only the partial-mask adorner created for this element.
                if (_partialMaskAdorner is not null)
                {
                    adornerLayer?.Remove(_partialMaskAdorner);
                    _partialMaskAdorner = null;
                }
                ownerElement.Visibility = _ownerVisibility;
            }

            base.OnCompleted();
        }

        protected override AnimationSaveInfo GetSaveInfoData()
        {
            var res = base.GetSaveInfoData();

            // A null Sequence saves as an empty string, which fails to parse on load and comes
            // back as AsOneObject.
            res.AnimationSequence = Sequence.ToString();

            return res;
        }

        protected override void SetSaveInfoData(AnimationSaveInfo saveInfo)
        {
            // Any unparseable or missing value falls back to AsOneObject.
            if (Enum.TryParse(saveInfo.AnimationSequence, out AnimationSequence animationSequence))
            {
                Sequence = animationSequence;
            }
            else
            {
                Sequence = AnimationSequence.AsOneObject;
            }

            base.SetSaveInfoData(saveInfo);
        }
    }

    /// <summary>
    /// 擦除动画
    /// </summary>        
    public class DiagonalWipeOutAnimation : WipeAnimation
    {
        /// <summary>
        ///     基础过场动画类
        /// </summary>
        internal DiagonalWipeOutAnimation()
        {
            Initialize();
        }

        /// <summary>
        ///     基础过场动画类
        /// </summary>
        public DiagonalWipeOutAnimation(UIElement owner) : base(owner)
        {
            Initialize();
        }

        /// <summary>
        /// The exit sets only its effect and the same starting orientation as the entrance; the
        /// storyboard and everything else come from WipeAnimation.
        /// </summary>
        private void Initialize()
        {
            Effect = AnimationEffect.Out;
            Orientation = AnimationOrientation.LeftTopToRightBottom;
        }
    }
}
