/*
 * Keeps each slide at the same on-screen place when the board switches slides.
 * SwitchToIndependentLocation records the board's current content scale, offset and size as
 * initial values and turns on IsSlideIndependent, whose change callback subscribes
 * OnCurrentSlideChanging. On each switch, the outgoing slide's scale and offset are stored after
 * dividing by the ratio between the current and the recorded board size. The incoming slide's
 * stored values, or the initial ones, are multiplied by that ratio and written to the board. The
 * public Get/Set methods read or write the board directly for the current slide or when the mode
 * is off, and use the slide's attached values otherwise.
 */
using System.Windows;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features;

/// <summary>
/// 提供当白板切换滑块时，让滑块以及上面元素保持位置不变的功能。
/// </summary>
/// <remarks>
/// <para>
/// 当启用该功能时，白板会根据当前滑块上保存的数据去切换到对应的缩放比和偏移，
/// 从而让滑块以及滑块上的元素在原白板上位置显示不变化。<br />
/// 此功能为拟物功能。
/// </para>
/// <para>
/// 如何实现？<br />
/// </para>
/// <para>
/// ・当切换滑块时，记录当前的缩放比和偏移到旧滑块；<br />
/// ・当切换滑块时，此功能自动切换白板的缩放比和偏移到新滑块中记录的数据；<br />
/// ・如果新滑块尚未有过记录缩放比和偏移的属性，则获取初始化的属性，并多次之后的切页上使用。<br />
/// </para>
/// <para>
/// 默认情况下，首次缩放比置为1，偏移置为初始位置的偏移。切换到新滑块中将以此时白板的缩放比与偏移设置，
/// 并保存到滑块上，以保证后续的切页中可以重新设置该滑块的缩放比与偏移。<br />
/// 当其中某个滑块的缩放比为1，偏移为空时，将获取该值对应的对象/属性。<br />
/// </para>
/// <para>
/// 一个实际使用的例子：制作PPT。<br />
/// 将这个功能开启时，当切换页面时，不会发生纸张的闪烁或者偏移。
/// </para>
/// </remarks>
public static class SlideLocation
{
    /// <summary>
    /// <see cref="IsSlideIndependentProperty" />属性的辅助方法。
    /// </summary>
    /// <param name="board">要设置属性的 Board 实例。 </param>
    /// <param name="value">是否使用Slide独立的坐标系。</param>
    internal static void SetIsSlideIndependent(Board board, bool value)
    {
        // Setting the value runs the IsSlideIndependentProperty change callback, which adds or
        // removes the slide-change handler. WPF only raises that callback when the value actually
        // changes, so setting true twice does not subscribe twice.
        board.SetValue(IsSlideIndependentProperty, value);
    }    
    
    /// <summary>
    /// <see cref="IsSlideIndependentProperty" />属性的辅助方法。
    /// </summary>
    /// <param name="board">要设置属性的 Board 实例。 </param>
    ///  <returns>是否使用Slide独立的坐标系。</returns>
    internal static bool GetIsSlideIndependent(Board board)
    {
        // This returns false for a board that was never switched, which is the property's default.
        return (bool)board.GetValue(IsSlideIndependentProperty);
    }

    /// <summary>
    /// 当切换滑块时，如果有用到SlideLocation，则需要让白板的位置保持一致。
    /// </summary>
    /// <param name="sender">事件发布对象，一般为Board。</param>
    /// <param name="e">包含滑块切换时发生的数据。</param>
    private static void OnCurrentSlideChanging(object? sender, RoutedPropertyChangedEventArgs<Slide?> e)
    {
        // 优先从切换前的滑块中获取Board，因为切换后的滑块的缩放比与偏移不一定有值。
        // 若获取的切换前的滑块的Board为空，则尝试从切换后的滑块中获取Board。
        Board? board = null;
        // The old slide's parent is preferred. GetBoard throws if a non-null parent is not a
        // Board.
        if (e.OldValue?.Parent != null)
        {
            board = GetBoard(e.OldValue);
        }
        else if (e.NewValue?.Parent != null)
        {
            board = GetBoard(e.NewValue);
        }

        if (board == null)
        {
            // This is reached when neither slide has a parent, including when both slides are
            // null.
            throw new InvalidOperationException("切页过程中的OldSlide和NewSlide的Parent属性都不是Board，或者Parent都为Null。");
        }

        // 真正的BoardSize
        var realBoardSize = new Size(board.ActualWidth, board.ActualHeight);
        // 第一次测试切页为了记录这个Size，防止之后操作黑板导致初始数据丢失。
        var boardSize = (Size)board.GetValue(InitBoardSizeProperty);
        // 自适应窗口的算法导致初始缩放比真正意义上不为1倍，需要计算转换倍率。
        var scaleRatioX = realBoardSize.Width / boardSize.Width;
        // The recorded size acts as ratio 1. For example, with a recorded size of 800×600 and a
        // current size of 1600×900, scaleRatioX is 2 and scaleRatioY is 1.5.
        var scaleRatioY = realBoardSize.Height / boardSize.Height;
        // The smaller ratio is used for the uniform scale, which is 1.5 in the example above, so
        // content fits both axes.
        var scaleRatio = Math.Min(scaleRatioX, scaleRatioY);

        if (e.OldValue != null)
        {
            // Values are stored relative to the recorded board size. A content scale of 3 with
            // offset (150,300) at ratio 1.5 is stored as scale 2 and offset (100,200).
            var newScale = board.ContentScale / scaleRatio;
            var newScaleX = newScale;
            var newScaleY = newScale;
            var newOffset = board.ContentOffset / scaleRatio;
            // Stretch stretches each axis separately, so scale and offset are normalized per
            // axis instead of by the uniform ratio.
            if (board.ContentFitting == FittingMode.Stretch)
            {
                newScaleX = board.ContentScaleX / scaleRatioX;
                newScaleY = board.ContentScaleY / scaleRatioY;
                newOffset = new Vector(board.ContentOffset.X / scaleRatioX, board.ContentOffset.Y / scaleRatioY);
            }

            // All four values are written in every mode. Outside Stretch, the X and Y values
            // simply equal the uniform scale.
            e.OldValue.SetValue(SlideScaleProperty, newScale);
            e.OldValue.SetValue(SlideScaleXProperty, newScaleX);
            e.OldValue.SetValue(SlideScaleYProperty, newScaleY);
            e.OldValue.SetValue(SlideOffsetProperty, newOffset);
        }

        if (e.NewValue != null)
        {
            // GetScale finds the board through the new slide's own Parent, so it throws if that
            // parent is not a Board. It returns null when the slide is not the board's current
            // slide and has no local SlideScale value, and null selects the initial values below.
            var scale = GetScale(e.NewValue);
            if (scale == null)
            {
                // The initial scale recorded at switch-on is rescaled to the current size. For
                // example, an initial scale of 1 at ratio 1.5 becomes 1.5.
                board.ContentScale = (double)board.GetValue(InitSlideScaleProperty) * scaleRatio;
                if (board.ContentFitting == FittingMode.Stretch)
                {
                    board.ContentScaleX = (double)board.GetValue(InitSlideScaleXProperty) * scaleRatioX;
                    board.ContentScaleY = (double)board.GetValue(InitSlideScaleYProperty) * scaleRatioY;
                    var offset = (Vector)board.GetValue(InitSlideOffsetProperty);
                    board.ContentOffset = new Vector(offset.X * scaleRatioX, offset.Y * scaleRatioY);
                }
                else
                {
                    // Outside Stretch both axes follow the uniform scale.
                    board.ContentScaleX = board.ContentScale;
                    board.ContentScaleY = board.ContentScale;
                    // Vector multiplied by a double scales both components. For example, an
                    // initial offset of (100,200) at ratio 1.5 becomes (150,300).
                    board.ContentOffset = (Vector)board.GetValue(InitSlideOffsetProperty) * scaleRatio;
                }
            }
            else
            {
                // This reverses the normalisation done on leaving a slide. A stored scale of 2
                // shown at ratio 2 becomes 4.
                board.ContentScale = scale.Value * scaleRatio;
                if (board.ContentFitting == FittingMode.Stretch)
                {
                    // A slide that never had per-axis values stored reads the 1.0 default here.
                    board.ContentScaleX = (double)e.NewValue.GetValue(SlideScaleXProperty) * scaleRatioX;
                    board.ContentScaleY = (double)e.NewValue.GetValue(SlideScaleYProperty) * scaleRatioY;
                    // The offset is stored per axis in Stretch mode, so it is also restored
                    // per axis.
                    var offset = (Vector?)e.NewValue.GetValue(SlideOffsetProperty) ?? (Vector)board.GetValue(InitSlideOffsetProperty);
                    board.ContentOffset = new Vector(offset.X * scaleRatioX, offset.Y * scaleRatioY);
                }
                else
                {
                    board.ContentScaleX = board.ContentScale;
                    board.ContentScaleY = board.ContentScale;
                    // A slide with no stored offset falls back to the board's initial offset
                    // before being rescaled.
                    board.ContentOffset = ((Vector?)e.NewValue.GetValue(SlideOffsetProperty) ?? (Vector)board.GetValue(InitSlideOffsetProperty)) * scaleRatio;
                }
            }
        }
    }


    /// <summary>
    /// <see cref="SlideScaleProperty" />属性的辅助方法。
    /// </summary>
    /// <param name="element">要设置属性的 Slide 实例。 </param>
    /// <param name="value">缩放比。</param>
    internal static void SetSlideScale(Slide element, double value)
    {
        // The value is stored on the slide as is, in the same size-normalised units that
        // OnCurrentSlideChanging writes.
        element.SetValue(SlideScaleProperty, value);
    }

    /// <summary>
    /// <see cref="SlideScaleProperty" />属性的辅助方法。
    /// </summary>
    /// <param name="element">要设置属性的 Slide 实例。 </param>
    /// <returns>缩放比。</returns>
    internal static double GetSlideScale(Slide element)
    {
        // This returns 1.0, the registered default, when the slide has no value of its own.
        return (double)element.GetValue(SlideScaleProperty);
    }

    /// <summary>
    /// <see cref="SlideOffsetProperty" />属性的辅助方法。
    /// </summary>
    /// <param name="element">要设置属性的 Slide 实例。 </param>
    /// <param name="value">偏移。</param>
    internal static void SetSlideOffset(DependencyObject element, Vector value)
    {
        // This accepts any DependencyObject, not only Slide.
        element.SetValue(SlideOffsetProperty, value);
    }

    /// <summary>
    /// <see cref="SlideOffsetProperty" />属性的辅助方法。
    /// </summary>
    /// <param name="element">要设置属性的 Slide 实例。 </param>
    /// <returns>偏移。</returns>
    internal static Vector GetSlideOffset(DependencyObject element)
    {
        return (Vector)element.GetValue(SlideOffsetProperty);
    }

    /// <summary>
    /// 切换到<b>依赖Slide</b>的坐标系，白板将会以Slide为坐标偏移和缩放比计算坐标。
    /// </summary>
    /// <param name="board">白板。</param>
    /// <exception cref="ArgumentNullException">当<paramref name="board"/>为空时抛出。</exception>
    public static void SwitchToIndependentLocation(Board board)
    {
        if (board == null) throw new ArgumentNullException(nameof(board));

        // 切换当前模式
        board.SetValue(IsSlideIndependentProperty, true);
        // These values become the fallback for slides with nothing stored, and the size becomes
        // the reference for scaleRatio. Calling this again re-bases both to the board's state at
        // that moment.
        board.SetValue(InitSlideOffsetProperty, board.ContentOffset);
        board.SetValue(InitSlideScaleProperty, board.ContentScale);
        board.SetValue(InitSlideScaleXProperty, board.ContentScaleX);
        board.SetValue(InitSlideScaleYProperty, board.ContentScaleY);
        board.SetValue(InitBoardSizeProperty, new Size(board.ActualWidth, board.ActualHeight));
    }

    /// <summary>
    /// 切换到<b>不依赖Slide</b>的坐标系，白板将会以Board为坐标偏移和缩放比计算坐标。
    /// </summary>
    /// <param name="board">白板。</param>
    /// <exception cref="ArgumentNullException">当<paramref name="board"/>为空时抛出。</exception>
    public static void SwitchToDependentLocation(Board board)
    {
        if (board == null) throw new ArgumentNullException(nameof(board));

        // This only unsubscribes the switch handler. Scales and offsets already stored on slides
        // and on the board stay in place.
        board.SetValue(IsSlideIndependentProperty, false);
    }

    /// <summary>
    /// 获取指定滑块缩放比。
    /// </summary>
    /// <param name="slide">要获取缩放比的<paramref name="slide"/>。</param>
    /// <returns>滑块缩放比。</returns>
    public static double? GetScale(Slide slide)
    {
        // This throws ArgumentNullException for a null slide and InvalidCastException when the
        // slide's Parent is missing or is not a Board.
        var board = GetBoard(slide);
        if (IsSlideIndependent(board))
        {
            // For the current slide, the live value is on the board. Values stored on the slide
            // are only meaningful for slides not being shown.
            if (Equals(board.CurrentSlide, slide)) 
                return board.ContentScale;
            // ReadLocalValue tells a never-set value apart from the 1.0 default that GetValue
            // would return, so an untouched slide reports null instead of 1.
            if (slide.ReadLocalValue(SlideScaleProperty).Equals(DependencyProperty.UnsetValue)) 
                return null;
            return (double)slide.GetValue(SlideScaleProperty);
        }

        // When the mode is off, every slide shares the board's scale.
        return board.ContentScale;
    }

    /// <summary>
    /// 设置指定滑块的缩放比。
    /// </summary>
    /// <param name="slide">要获取缩放比的<paramref name="slide"/>。</param>
    /// <param name="scale">要设置的缩放比。</param>
    public static void SetScale(Slide slide, double scale)
    {
        var board = GetBoard(slide);
        if (IsSlideIndependent(board))
        {
            // A scale stored on a non-current slide is multiplied by scaleRatio when that slide is
            // shown. The current slide's value goes straight to the board.
            if (Equals(board.CurrentSlide, slide))
                board.ContentScale = scale;
            else
                slide.SetValue(SlideScaleProperty, scale);
        }
        else
        {
            board.ContentScale = scale;
        }
    }

    /// <summary>
    /// 获取指定滑块的偏移。
    /// </summary>
    /// <param name="slide">要获取缩放比的<paramref name="slide"/>。</param>
    /// <returns>指定滑块的偏移。</returns>
    public static Vector GetOffset(Slide slide)
    {
        var board = GetBoard(slide);
        if (IsSlideIndependent(board))
        {
            // Unlike GetScale, a slide with no stored offset never returns null. It falls back to
            // the board's initial offset.
            if (Equals(board.CurrentSlide, slide)) 
                return board.ContentOffset;
            // Unlike GetScale, an unset value falls back to the initial offset instead of null.
            return (Vector?)slide.GetValue(SlideOffsetProperty) ?? (Vector)board.GetValue(InitSlideOffsetProperty);
        }

        return board.ContentOffset;
    }

    /// <summary>
    /// 设置指定滑块的偏移。
    /// </summary>
    /// <param name="slide">要获取缩放比的<paramref name="slide"/>。</param>
    /// <param name="offset">要设置的偏移。</param>
    public static void SetOffset(Slide slide, Vector offset)
    {
        var board = GetBoard(slide);
        if (IsSlideIndependent(board))
        {
            // This follows the same routing as SetScale, so an offset stored on a non-current
            // slide is rescaled by the ratio when that slide is shown.
            if (Equals(board.CurrentSlide, slide))
            {
                board.ContentOffset = offset;
            }
            else
            {
                slide.SetValue(SlideOffsetProperty, offset);
            }
        }
        else
        {
            board.ContentOffset = offset;
        }
    }

    /// <summary>
    /// 获取或设置白板是否启用滑块独立的坐标系。
    /// <para>
    /// 当启用后，白板会记录每个滑块缩放比和偏移，并在切换滑块时会自动调整白板的偏移比缩放比，
    /// 使得元素在Binary或Bitmap填充模式下保持显示效果不变。
    /// </para>
    /// </summary>
    internal static readonly DependencyProperty IsSlideIndependentProperty =
        DependencyProperty.RegisterAttached(nameof(IsSlideIndependentProperty).Replace("Property", ""), typeof(bool),
            typeof(SlideLocation), new PropertyMetadata(false, (s, e) =>
            {
                // The attached property may only be set on Board instances. Any other host throws
                // when the value changes.
                var board = s as Board;
                if (board == null) throw new InvalidCastException("只能给Board类型的对象设置IsSlideIndependent属性");

                // Subscribing and unsubscribing follow the new value, so the slide-change handler
                // is attached exactly while the mode is on.
                if ((bool)e.NewValue)
                {
                    board.CurrentSlideChanging += OnCurrentSlideChanging;
                }
                else
                {
                    board.CurrentSlideChanging -= OnCurrentSlideChanging;
                }
            }));


    /// <summary>
    /// 获取或设置滑块缩放比的附加属性。
    /// 默认缩放比为1。
    /// </summary>
    internal static readonly DependencyProperty SlideScaleProperty =
        DependencyProperty.RegisterAttached(nameof(SlideScaleProperty).Replace("Property", ""), typeof(double),
            typeof(SlideLocation),
            new PropertyMetadata(1.0));

    /// <summary>
    /// 获取或设置滑块缩放比的X方向的附加属性。
    /// 默认缩放比为1。
    /// </summary>
    internal static readonly DependencyProperty SlideScaleXProperty =
        DependencyProperty.RegisterAttached(nameof(SlideScaleXProperty).Replace("Property", ""), typeof(double),
            typeof(SlideLocation),
            new PropertyMetadata(1.0));

    /// <summary>
    /// 获取或设置滑块缩放比的Y方向的附加属性。
    /// 默认缩放比为1。
    /// </summary>
    internal static readonly DependencyProperty SlideScaleYProperty =
        DependencyProperty.RegisterAttached(nameof(SlideScaleYProperty).Replace("Property", ""), typeof(double),
            typeof(SlideLocation),
            new PropertyMetadata(1.0));

    /// <summary>
    /// 获取或设置滑块偏移的附加属性。
    /// </summary>
    internal static readonly DependencyProperty SlideOffsetProperty =
        DependencyProperty.RegisterAttached(nameof(SlideOffsetProperty).Replace("Property", ""), typeof(Vector?),
            typeof(SlideLocation),
            new PropertyMetadata(null));

    /// <summary>
    /// 获取或设置初始滑块缩放比的附加属性。
    /// 默认缩放比为1。
    /// </summary>
    internal static readonly DependencyProperty InitSlideScaleProperty =
        DependencyProperty.RegisterAttached(nameof(InitSlideScaleProperty).Replace("Property", ""), typeof(double),
            typeof(SlideLocation),
            new PropertyMetadata(1.0));

    /// <summary>
    /// 获取或设置滑块缩放比的X方向的附加属性。
    /// 默认缩放比为1。
    /// </summary>
    internal static readonly DependencyProperty InitSlideScaleXProperty =
        DependencyProperty.RegisterAttached(nameof(InitSlideScaleXProperty).Replace("Property", ""), typeof(double),
            typeof(SlideLocation),
            new PropertyMetadata(1.0));

    /// <summary>
    /// 获取或设置滑块缩放比的Y方向的附加属性。
    /// 默认缩放比为1。
    /// </summary>
    internal static readonly DependencyProperty InitSlideScaleYProperty =
        DependencyProperty.RegisterAttached(nameof(InitSlideScaleYProperty).Replace("Property", ""), typeof(double),
            typeof(SlideLocation),
            new PropertyMetadata(1.0));

    /// <summary>
    /// 获取或设置初始滑块偏移的附加属性。
    /// </summary>
    internal static readonly DependencyProperty InitSlideOffsetProperty =
        DependencyProperty.RegisterAttached(nameof(InitSlideOffsetProperty).Replace("Property", ""), typeof(Vector?),
            typeof(SlideLocation), new PropertyMetadata(null));

    /// <summary>
    /// 获取或设置白板初始大小的附加属性。
    /// </summary>
    internal static readonly DependencyProperty InitBoardSizeProperty =
        DependencyProperty.RegisterAttached(nameof(InitBoardSizeProperty).Replace("Property", ""), typeof(Size?),
            typeof(SlideLocation),
            new PropertyMetadata(null));

    #region private method

    /// <summary>
    /// 判断Board是否是独立的Slide模式。
    /// </summary>
    /// <param name="board">要判断模式的Board。</param>
    /// <returns>是否是独立的Slide模式。</returns>
    private static bool IsSlideIndependent(Board board)
    {
        // This reads the attached property, which defaults to false.
        return GetIsSlideIndependent(board);
    }

    /// <summary>
    /// 获取<paramref name="slide"/>的Board，<paramref name="slide"/>的Parent必须是Board。
    /// </summary>
    /// <param name="slide">要获取Board的<paramref name="slide"/>。</param>
    /// <returns>当前的白板<paramref name="slide"/>。</returns>
    /// <exception cref="ArgumentNullException">当<paramref name="slide"/>为空时抛出。</exception>
    /// <exception cref="InvalidCastException">当<paramref name="slide"/>的Parent不是Board类型时抛出。</exception>
    [NotNull]
    private static Board GetBoard(Slide slide)
    {
        if (slide == null) throw new ArgumentNullException(nameof(slide));
        // ReSharper disable once ConditionIsAlwaysTrueOrFalse
        if (slide.Parent == null) throw new InvalidCastException("Slide.Parent不能为空");
        // The pattern both checks the parent's type and binds it, so the returned board is never
        // null.
        if (slide.Parent is not Board board) throw new InvalidCastException($"当前Slide.Parent不是{typeof(Board)}类型，而是{slide.Parent.GetType()}类型");

        return board;
    }

    #endregion
}
