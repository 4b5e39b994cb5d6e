/*
 * Animates zoom and pan of a Board's content while leaving ContentScale and ContentOffset
 * unchanged until the end; meanwhile a ScaleShaderEffect draws the current slide, through a
 * VisualBrush, at the in-between scale and offset. The animated methods store _targetScale and
 * _targetOffset, attach the effect and drive the nested AnimatedScaleOffsetObject. Its storyboard
 * values return through OnScaleAnimated and OnOffsetAnimated as shader scale and normalized
 * offset. On completion OnAnimateCompleted commits the targets, then switches to auto-fit or
 * schedules a follow-up pan. ScaleTo and MoveTo write directly. GetZoomAnimator lazily attaches
 * one animator per Board.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using Sytazo.Mathematics;
using Sytazo.Paint.Shaders;
using Sytazo.Windows.Threading;

namespace Sytazo.Paint
{
    /// <summary>
    ///     提供对 <code>Board</code> 的缩放动画支持。
    /// </summary>
    public class BoardZoomAnimator
    {
        /// <summary>
        /// Attached property holding the animator for a Board; its default is null, and
        /// GetZoomAnimator fills it on first access.
        /// </summary>
        public static readonly DependencyProperty ZoomAnimatorProperty = DependencyProperty.RegisterAttached(
            "ZoomAnimator", typeof(BoardZoomAnimator), typeof(BoardZoomAnimator), new PropertyMetadata(null));

        /// <summary>
        ///     获取 <code>AutoFitSpecifiedContentScale</code> 和 <code>CenterContentScale</code> 相关轨迹的差异阈值。
        /// </summary>
        public const double AutoFitThreshold = 0.01;

        /// <summary>
        ///     标识缩放动画序列是否开始。
        /// </summary>
        public event Action AnimationStarted;

        /// <summary>
        ///     设置 <code>Board</code> 与 <code>BoardZoomAnimator</code> 的对应关系。
        /// </summary>
        public static void SetZoomAnimator(Board board, BoardZoomAnimator value)
        {
            board.SetValue(ZoomAnimatorProperty, value);
        }

        /// <summary>
        ///     获取 <code>Board</code> 对应的 <code>BoardZoomAnimator</code>。
        ///     如果获得的 <code>BoardZoomAnimator</code> 为空，会发生静默补足。
        /// </summary>
        public static BoardZoomAnimator GetZoomAnimator(Board board)
        {
            var animator = (BoardZoomAnimator) board.GetValue(ZoomAnimatorProperty);

            // The constructor is private, so this lazy path is the only place an animator is
            // created; later calls for the same board return the stored instance.
            if (animator == null)
            {
                animator = new BoardZoomAnimator(board);
                board.SetValue(ZoomAnimatorProperty, animator);
            }

            return animator;
        }

        #region Fields

        /// <summary>
        ///     对应的 <code>Board</code>。
        /// </summary>
        private readonly Board _board;

        /// <summary>
        ///     <code>Board</code> 内容边界计算器。
        /// </summary>
        private readonly BoardBoundsCalculator _bounder;

        /// <summary>
        ///     <code>Board</code> 内容的变换动画执行器。
        /// </summary>
        private readonly AnimatedScaleOffsetObject _animator;

        /// <summary>
        ///     内容的目标缩放比例。
        /// </summary>
        private double? _targetScale;

        /// <summary>
        ///     内容的目标偏移位置。
        /// </summary>
        private Vector? _targetOffset;

        /// <summary>
        ///     方便重用的 <code>ScaleShaderEffect</code>。
        /// </summary>
        private ScaleShaderEffect _scaleShaderEffect;

        #endregion

        #region Properties

        /// <summary>
        ///     自动缩放效果的目标缩放比例。若不希望内容大小自动调整，可以忽略此属性。
        /// </summary>
        public double AutoFitScale
        {
            get
            {
                return _board.Viewbox.AutoFitScaleFactor;
            }
        }

        /// <summary>
        ///     自动缩放效果的目标居中偏移位置。若不希望内容大小自动调整，可以忽略此属性。
        /// </summary>
        public Vector AutoFitCenterOffset
        {
            get
            {
                return _board.Viewbox.AutoFitCenterOffset;
            }
        }

        /// <summary>
        ///     内容居中效果的目标偏移位置。
        /// </summary>
        public Vector AutoCenterOffset
        {
            get
            {
                // Uses the pending target scale while an animation runs, so the centring offset
                // matches the scale the content will end at rather than the unchanged board scale.
                return _board.Viewbox.GetAutoCenterOffset(_targetScale ?? _board.ContentScale);
            }
        }

        /// <summary>
        ///     内容的目标缩放比例。如果当前不处于动画状态，则此属性与当前缩放比例相等。
        /// </summary>
        public double CurrentScale
        {
            get
            {
                return _targetScale ?? _board.ContentScale;
            }
        }

        /// <summary>
        ///     内容的目标偏移位置。如果当前不处于动画状态，则此属性与当前偏移位置相等。
        /// </summary>
        public Vector CurrentOffset
        {
            get
            {
                return _targetOffset ?? _board.ContentOffset;
            }
        }

        /// <summary>
        ///     指示是否正在进行变换动画。
        /// </summary>
        public bool IsAnimating
        {
            get
            {
                // Both targets are set together by StartAnimate and MoveToAnimatedly and cleared
                // together by ApplyAnimationResult, so they are either both present or both
                // absent.
                return _targetScale.HasValue && _targetOffset.HasValue;
            }
        }

        /// <summary>
        ///     当前的缩放比例，如果动画正在进行中，返回动画的中间状态，可作为缩放起点使用。
        /// </summary>
        public double AnimatingScale
        {
            get
            {
                // The board's ContentScale stays fixed during an animation and the shader Scale
                // holds the ratio to it, so the product is the scale on screen; e.g. ContentScale
                // 2 and shader Scale 1.5 give 3. After ApplyAnimationResult resets the shader to 1
                // this equals ContentScale.
                return _board.ContentScale*ScaleShaderEffect.Scale;
            }
        }

        /// <summary>
        ///     当前的偏移位置，如果动画正在进行中，返回动画的中间状态，可作为偏移起点使用。
        /// </summary>
        public Vector AnimatingOffset
        {
            get
            {
                Vector offset = ScaleShaderEffect.Offset;

                // Inverts OnOffsetAnimated: the shader offset is stored as a fraction of the board
                // size, so it is scaled back to pixels, multiplied by Scale, shifted by
                // ContentOffset and multiplied by Scale again. With Scale 2, ContentOffset (10,
                // 0), width 100 and shader offset X 0.05: 0.05 × 100 = 5, 5 × 2 + 10 = 20, 20 × 2
                // = 40.
                return (new Vector(offset.X*_board.ActualWidth, offset.Y*_board.ActualHeight)*ScaleShaderEffect.Scale +
                        _board.ContentOffset)*ScaleShaderEffect.Scale;
            }
        }

        /// <summary>
        ///     用于控制内容的 <c>ScaleShaderEffect</c>。
        /// </summary>
        private ScaleShaderEffect ScaleShaderEffect
        {
            get
            {
                // Created on first use with its centre at the origin and then reused for every
                // animation; ApplyBoardEffect reattaches it to the board.
                return _scaleShaderEffect ?? (_scaleShaderEffect = new ScaleShaderEffect {Center = new Point(0, 0)});
            }
        }

        #endregion

        /// <summary>
        ///     构造一个新的 <code>BoardZoomAnimator</code>。
        /// </summary>
        private BoardZoomAnimator(Board board)
        {
            _board = board;
            _bounder = new BoardBoundsCalculator(board);
            // The three callbacks connect storyboard progress to the shader effect and the end of
            // the animation to OnAnimateCompleted.
            _animator = new AnimatedScaleOffsetObject(OnScaleAnimated, OnOffsetAnimated, OnAnimateCompleted);
        }

        /// <summary>
        ///     当动画宿主属性值发生变变更时，同步缩放动效。
        /// </summary>
        private void OnScaleAnimated(double d)
        {
            // Stores the animated scale relative to the unchanged ContentScale; animating from 2
            // to 3 moves the shader Scale from 1 to 1.5.
            ScaleShaderEffect.Scale = d/_board.ContentScale;
        }

        /// <summary>
        ///     当动画宿主属性值发生变变更时，同步位移动效。
        /// </summary>
        private void OnOffsetAnimated(Vector v)
        {
            // Converts an absolute animated offset v into the shader's normalized offset by
            // undoing the two Scale multiplications and the ContentOffset shift, then dividing by
            // the board's actual size; with Scale 2, ContentOffset (10, 0) and v (40, 0), s.X is
            // (20 − 10) / 2 = 5, which is 0.05 of a 100-pixel width.
            Vector s = (v/ScaleShaderEffect.Scale - _board.ContentOffset)/ScaleShaderEffect.Scale;
            ScaleShaderEffect.Offset = new Vector(s.X/_board.ActualWidth, s.Y/_board.ActualHeight);
        }

        /// <summary>
        ///     当动画执行完毕时，应用属性值变更。
        /// </summary>
        private void OnAnimateCompleted()
        {
            // Nothing to commit when the targets were already applied or never set.
            if (!_targetScale.HasValue || !_targetOffset.HasValue)
            {
                return;
            }

            // These values are read before ApplyAnimationResult runs, because it clears the
            // targets and resets the shader, after which AnimatingOffset would equal the plain
            // ContentOffset.
            double autoFitScale = AutoFitScale;
            Vector autoFitOffset = AutoFitCenterOffset;
            Vector animatingOffset = AnimatingOffset;

            // Switches to auto-fit only when the target scale equals the auto-fit scale within
            // 1E-5, the scale really changes from the board's current one, and the final on-screen
            // offset lies within a tolerance of 16 of the auto-fit centre offset.
            if (Nearly.Equals(autoFitScale, _targetScale.Value, 1E-5)
                && !Nearly.Equals(_board.ContentScale, _targetScale.Value, 1E-5)
                && Nearly.Equals(animatingOffset, autoFitOffset, 16))
            {
                ApplyAnimationResult();
                // Set only after the committed scale and offset are on the board.
                _board.ContentFitting = FittingMode.AutoFit;
            }
            else
            {
                ApplyAnimationResult();

                //有元素正在变换过程中时，只处理缩放问题，推迟计算避免环绕拖动问题
                if (!Transformer.GetTransformer(_board.CurrentSlide).IsTransforming)
                {
                    // Deferred at Input priority; the vector from RecycleArea is passed to
                    // MoveToAnimatedly as the new target offset when it differs from a zero vector
                    // by more than a tolerance of 2, which starts a further offset-only animation.
                    _board.Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
                    {
                        Vector delta = _bounder.RecycleArea();
                        if (!Nearly.Equals(delta, default(Vector), 2))
                        {
                            MoveToAnimatedly(delta);
                        }
                    }));
                }
            }
        }

        /// <summary>
        ///     将动画的目标值应用到宿主属性上。
        /// </summary>
        private void ApplyAnimationResult()
        {
            if (!_targetScale.HasValue || !_targetOffset.HasValue)
            {
                return;
            }

            // Commits the targets to the board, clears them so IsAnimating becomes false, and
            // returns the shader to identity before detaching it, so the board is drawn from its
            // own properties again.
            _board.ContentScale = _targetScale.Value;
            _board.ContentOffset = _targetOffset.Value;
            _targetScale = null;
            _targetOffset = null;
            ScaleShaderEffect.Scale = 1;
            ScaleShaderEffect.Offset = default(Vector);
            _board.Effect = null;
        }

        /// <summary>
        ///     使用指定的缩放值缩放当前内容。
        ///     方式：立即执行。
        /// </summary>
        public void ScaleTo(double scale)
        {
            // Applies immediately, keeping the board's centre point fixed; any pending animation
            // targets are left as they are.
            UpdateScaleWithOffset(_board.ContentScale, scale, (s, v) =>
            {
                _board.ContentScale = s;
                _board.ContentOffset = v;
            });
        }

        /// <summary>
        ///     使用指定的缩放值缩放当前内容。
        ///     方式：渐变动画。
        /// </summary>
        public void ScaleToAnimatedly(double scale)
        {
            // Skips the call when the scale equals the pending target, or, with no animation
            // pending, the current board scale, both within 1E-5.
            if (_targetScale.HasValue && Nearly.Equals(_targetScale.Value, scale, 1E-5) ||
                !_targetScale.HasValue && Nearly.Equals(_board.ContentScale, scale, 1E-5))
            {
                return;
            }

            // Only the two ScaleToAnimatedly overloads raise AnimationStarted; MoveToAnimatedly
            // and Animate do not.
            AnimationStarted?.Invoke();
            // The new offset is derived from the board's committed ContentScale and ContentOffset,
            // not from an animation in flight, and StartAnimate then animates from the on-screen
            // values.
            UpdateScaleWithOffset(_board.ContentScale, scale, StartAnimate);
        }

        /// <summary>
        ///     使用指定的缩放值缩放当前内容。
        ///     方式：渐变动画。
        /// </summary>
        public void ScaleToAnimatedly(double scale, Point center)
        {
            if (_targetScale.HasValue && Nearly.Equals(_targetScale.Value, scale, 1E-5) ||
                !_targetScale.HasValue && Nearly.Equals(_board.ContentScale, scale, 1E-5))
            {
                return;
            }

            AnimationStarted?.Invoke();
            // center is a point in board coordinates that stays fixed while scaling, in place of
            // the board's middle.
            UpdateScaleWithOffset(_board.ContentScale, scale, center, StartAnimate);
        }

        /// <summary>
        ///     按指定偏移量移动内容。
        ///     方式：立即执行。
        /// </summary>
        public void MoveTo(Vector offset)
        {
            // Writes the offset at once without touching pending animation targets.
            _board.ContentOffset = offset;
        }

        /// <summary>
        ///     按指定偏移量移动内容。
        ///     方式：渐变动画。
        /// </summary>
        public void MoveToAnimatedly(Vector offset)
        {
            if (_targetOffset.HasValue && Nearly.Equals(_targetOffset.Value, offset, 1E-5) ||
                !_targetOffset.HasValue && Nearly.Equals(_board.ContentOffset, offset, 1E-5))
            {
                return;
            }

            // The on-screen scale is read before ApplyBoardEffect and reused as both start and end
            // of the scale animation, so a zoom already in flight stops at its current value while
            // only the offset moves.
            double currentScale = AnimatingScale;
            ApplyBoardEffect();
            _targetScale = currentScale;
            _targetOffset = offset;
            _animator.Animate(currentScale, currentScale, AnimatingOffset, offset);
        }

        /// <summary>
        ///     使用指定的缩放值与偏移量。
        ///     方式：渐变动画。
        /// </summary>
        public void Animate(double scale, Vector offset)
        {
            // Starts an animation when either value differs by more than 1E-5 from the pending
            // target or, with none pending, from the board's current value; it does not raise
            // AnimationStarted.
            bool scaleAnimating = _targetScale.HasValue && !Nearly.Equals(_targetScale.Value, scale, 1E-5) ||
                                  !_targetScale.HasValue && !Nearly.Equals(_board.ContentScale, scale, 1E-5);
            bool offsetAnimating = _targetOffset.HasValue && !Nearly.Equals(_targetOffset.Value, offset, 1E-5)
                                   || !_targetOffset.HasValue && !Nearly.Equals(_board.ContentOffset, offset, 1E-5);

            if (scaleAnimating || offsetAnimating)
            {
                StartAnimate(scale, offset);
            }
        }

        /// <summary>
        ///     将确定内容缩放比对象当前的属性值贯入根据新缩放比而移动后的内容偏移位置。
        /// </summary>
        private void UpdateScaleWithOffset(double oldScale, double newScale, Action<double, Vector> update)
        {
            UpdateScaleWithOffset(oldScale, newScale, null, update);
        }

        /// <summary>
        ///     将确定内容缩放比对象当前的属性值贯入根据新缩放比而移动后的内容偏移位置。
        /// </summary>
        private void UpdateScaleWithOffset(double oldScale, double newScale, Point? center, Action<double, Vector> update)
        {
            // Computes an offset that keeps the point (x, y) in place under the new scale: offset'
            // = p − newScale / oldScale × (p − offset). With offset (0, 0), p (100, 50) and scale
            // 1 to 2, the result is (−100, −50).
            double cx = _board.ContentOffset.X;
            double cy = _board.ContentOffset.Y;
            double x;
            double y;

            if (center == null)
            {
                x = _board.ActualWidth/2;
                y = _board.ActualHeight/2;
            }
            else
            {
                x = center.Value.X;
                y = center.Value.Y;
            }

            var offset = new Vector(x - newScale/oldScale*(x - cx), y - newScale/oldScale*(y - cy));
            update(newScale, offset);
        }

        /// <summary>
        ///     使用指定的缩放比与偏移量开始动画。
        /// </summary>
        private void StartAnimate(double toScale, Vector toOffset)
        {
            // ApplyBoardEffect must run before the targets are set, because it returns early once
            // IsAnimating is true and would then skip capturing the slide.
            ApplyBoardEffect();
            _targetScale = toScale;
            _targetOffset = toOffset;
            // Starting from the on-screen scale and offset lets a new call retarget an animation
            // in progress without a jump.
            _animator.Animate(AnimatingScale, toScale, AnimatingOffset, toOffset);
        }

        /// <summary>
        ///     为 <code>Board</code> 设置 <code>Effect</code> 以支持缩放的动态效果。
        /// </summary>
        private void ApplyBoardEffect()
        {
            // The effect is captured only at the start of an animation sequence; retargeting
            // reuses the existing brush and bounds.
            if (IsAnimating)
            {
                return;
            }

            FrameworkElement current = _board.CurrentSlide;
            Size size = _board.SlideSize;

            // The board's top-left and bottom-right corners are mapped into slide coordinates and
            // normalized by the slide size; with a 1000 × 500 slide and corners mapped to (0, 0)
            // and (500, 250), bounds is (0, 0, 0.5, 0.5).
            var bounds = new Rect(_board.TranslatePoint(new Point(), current),
                _board.TranslatePoint(new Point(_board.ActualWidth, _board.ActualHeight), current));
            bounds.Scale(1/size.Width, 1/size.Height);

            // The brush renders the current slide, restricted to the slide area in absolute units.
            ScaleShaderEffect.Virtual = new VisualBrush(current)
            {
                Viewbox = new Rect(size),
                ViewboxUnits = BrushMappingMode.Absolute,
            };
            ScaleShaderEffect.VirtualBounds = bounds;
            // From here until ApplyAnimationResult the board is drawn through the shader.
            _board.Effect = ScaleShaderEffect;
        }

        /// <summary>
        ///     执行指定的属性值变更动画。
        /// </summary>
        private class AnimatedScaleOffsetObject : DependencyObject
        {
            /// <summary>
            ///     标识 <code>AnimatedScale</code> 依赖属性。
            /// </summary>
            private static readonly DependencyProperty AnimatedScaleProperty = DependencyProperty.Register(
                "AnimatedScale", typeof(double), typeof(AnimatedScaleOffsetObject), new PropertyMetadata(0.0));

            /// <summary>
            ///     标识 <code>AnimatedOffset</code> 依赖属性。
            /// </summary>
            private static readonly DependencyProperty AnimatedOffsetProperty = DependencyProperty.Register(
                "AnimatedOffset", typeof(Vector), typeof(AnimatedScaleOffsetObject), new PropertyMetadata(default(Vector)));

            /// <summary>
            ///     动画的持续时间。
            /// </summary>
            private static readonly TimeSpan AnimatingTimeSpan = TimeSpan.FromSeconds(0.3);

            /// <summary>
            ///     动画的缓动函数。
            /// </summary>
            private static readonly IEasingFunction AnimatingEasing = new CircleEase { EasingMode = EasingMode.EaseOut };

            /// <summary>
            ///     监听 <code>AnimatedScale</code> 值改变的回调。
            /// </summary>
            private readonly Action<double> _onScaleChanged;

            /// <summary>
            ///     监听 <code>AnimatedOffset</code> 值改变的回调。
            /// </summary>
            private readonly Action<Vector> _onOffsetChanged;

            /// <summary>
            ///     监听动画完成的回调。
            /// </summary>
            private readonly Action _onCompleted;

            /// <summary>
            ///     动画序列。
            /// </summary>
            private readonly Storyboard _storyboard;

            /// <summary>
            ///     用于追踪动画序列执行状态的任务。
            /// </summary>
            private readonly DispatcherTask _storyboardTask;

            /// <summary>
            ///     执行 <code>OnCompleted</code> 的要求。
            /// </summary>
            private readonly DispatcherRequiring _completeRequiring;

            /// <summary>
            ///     动画进行过程中的 <code>Scale</code> 值。
            /// </summary>
            private double AnimatedScale
            {
                get
                {
                    return (double) GetValue(AnimatedScaleProperty);
                }
                set
                {
                    this.SetValue(AnimatedScaleProperty, value);
                }
            }

            /// <summary>
            ///     动画进行过程中的 <code>Offset</code> 值。
            /// </summary>
            private Vector AnimatedOffset
            {
                get
                {
                    return (Vector) GetValue(AnimatedOffsetProperty);
                }
                set
                {
                    this.SetValue(AnimatedOffsetProperty, value);
                }
            }

            /// <summary>
            ///     构造一个新的 <code>AnimatedScaleOffsetObject</code>。
            /// </summary>
            public AnimatedScaleOffsetObject(Action<double> onScaleChanged, Action<Vector> onOffsetChanged,
                                             Action onCompleted)
            {
                _onScaleChanged = onScaleChanged;
                _onOffsetChanged = onOffsetChanged;
                _onCompleted = onCompleted;

                // 初始化将用于执行缩放与平移的动画序列
                var scaleAnimation = new DoubleAnimation
                {
                    Duration = new Duration(AnimatingTimeSpan),
                    EasingFunction = AnimatingEasing
                };
                // Both animations target this object's own dependency properties, so the
                // storyboard only produces values; the change handlers forward them to the owner.
                Storyboard.SetTarget(scaleAnimation, this);
                Storyboard.SetTargetProperty(scaleAnimation, new PropertyPath("AnimatedScale"));

                var offsetAnimation = new VectorAnimation
                {
                    Duration = new Duration(AnimatingTimeSpan),
                    EasingFunction = AnimatingEasing
                };
                Storyboard.SetTarget(offsetAnimation, this);
                Storyboard.SetTargetProperty(offsetAnimation, new PropertyPath("AnimatedOffset"));

                _storyboard = new Storyboard();
                // Children[0] is the scale animation and Children[1] the offset animation; Animate
                // and OnStoryboardCompleted cast by these indexes.
                _storyboard.Children.Add(scaleAnimation);
                _storyboard.Children.Add(offsetAnimation);

                //将序列延迟执行到后台优先级，保证起点属性改变已被应用
                this.Dispatcher.BeginInvoke(new Action(() => _storyboard.Begin()), DispatcherPriority.Background);

                //监听缩放与平移动画的进度
                scaleAnimation.CurrentTimeInvalidated += OnAnimatedScaleValueUpdated;
                // Completed is routed to the same handler so the last value is forwarded as well.
                scaleAnimation.Completed += OnAnimatedScaleValueUpdated;
                offsetAnimation.CurrentTimeInvalidated += OnAnimatedOffsetValueUpdated;
                offsetAnimation.Completed += OnAnimatedOffsetValueUpdated;
                // Created with the animation length of 300 ms and OnStoryboardCompleted; Animate
                // restarts it together with the storyboard.
                _storyboardTask = new DispatcherTask(AnimatingTimeSpan.TotalMilliseconds, OnStoryboardCompleted);

                // 动画执行完毕后执行 OnComplete 回调
                _completeRequiring = new DispatcherRequiring(InvokeCompleted, DispatcherPriority.ContextIdle);
            }

            /// <summary>
            ///     执行指定缩放比和偏移量的动画。某个目标值为空时代表不执行当前这个动画！！！
            /// </summary>
            /// <param name="fromScale"> 起始缩放比。 </param>
            /// <param name="toScale"> 目标缩放比。如果动画行为不止一处，可以只改变其中某一个。 </param>
            /// <param name="fromOffset"> 起始偏移位置。 </param>
            /// <param name="toOffset"> 目标偏移位置。如果动画行为不止一处，可以只改变其中某一个。 </param>
            public void Animate(double fromScale, double? toScale, Vector fromOffset, Vector? toOffset)
            {
                // A null target leaves that animation's start value and previous To untouched.
                if (toScale != null)
                {
                    //缩放动画需要单独改变起点属性值
                    AnimatedScale = fromScale;
                    ((DoubleAnimation) _storyboard.Children[0]).To = toScale;
                }

                if (toOffset != null)
                {
                    AnimatedOffset = fromOffset;
                    ((VectorAnimation) _storyboard.Children[1]).To = toOffset;
                }

                // Stop followed by Begin restarts the whole storyboard from the start values just
                // written.
                if (toScale != null || toOffset != null)
                {
                    _storyboard.Stop();
                    _storyboardTask.Restart();
                    _storyboard.Begin();
                }
            }

            #region Event Handlers

            /// <summary>
            ///     当新的 <code>AnimatedScale</code> 值被应用时，执行作为监听器的回调。
            /// </summary>
            private void OnAnimatedScaleValueUpdated(object sender, EventArgs e)
            {
                // Value changes are not forwarded while _storyboardTask reports it has not
                // started, which covers the Begin queued from the constructor before any Animate
                // call.
                if (!_storyboardTask.HasStarted)
                {
                    return;
                }

                _onScaleChanged?.Invoke(AnimatedScale);
            }

            /// <summary>
            ///     当新的 <code>AnimatedOffset</code> 值被应用时，执行作为监听器的回调。
            /// </summary>
            private void OnAnimatedOffsetValueUpdated(object sender, EventArgs e)
            {
                if (!_storyboardTask.HasStarted)
                {
                    return;
                }

                _onOffsetChanged?.Invoke(AnimatedOffset);
            }

            /// <summary>
            ///     当动画序列完成时，“强行”应用最终值。
            /// </summary>
            private void OnStoryboardCompleted()
            {
                // 有时候可能会完全跳过关于 AnimatedScale/AnimatedOffset 的事件，导致参数与
                // 目标值之间出现微小差异，可能导致判定为动画再次开始，于是主动再应用一遍最终值。
                double? toScale = ((DoubleAnimation) _storyboard.Children[0]).To;
                // Forwards the target directly when the last seen value differs from To by more
                // than 1E-5.
                if (toScale.HasValue && !Nearly.Equals(AnimatedScale, toScale.Value, 1E-5))
                {
                    _onScaleChanged?.Invoke(toScale.Value);
                }
                Vector? toOffset = ((VectorAnimation) _storyboard.Children[1]).To;
                if (toOffset.HasValue && !Nearly.Equals(AnimatedOffset, toOffset.Value, 1E-5))
                {
                    _onOffsetChanged?.Invoke(toOffset.Value);
                }

                // 要求执行 OnCompleted
                if (_onCompleted != null)
                {
                    // Completion is requested through the DispatcherRequiring set up at
                    // ContextIdle priority rather than called here.
                    _completeRequiring.Require();
                }
            }

            /// <summary>
            ///     在跨越至稳定状态优先级后执行 <code>OnCompleted</code> 方法，确保其触发更少次数的值变更事件。
            /// </summary>
            private void InvokeCompleted()
            {
                if (_onCompleted != null)
                {
                    // Posted once more to the dispatcher, so OnAnimateCompleted runs
                    // asynchronously later rather than inside InvokeCompleted.
                    this.Dispatcher.BeginInvoke(_onCompleted);
                }
            }

            #endregion
        }
    }
}
