/*
 * Reveals or hides the owner element through a tiled pattern of soft-edged dots that serves as its
 * opacity mask. InitializeStoryboard saves the owner's current mask once, installs a DrawingBrush
 * and animates that brush's Viewbox so that each tile's dot grows or shrinks. OnCompleted removes
 * the mask animation and puts the saved mask back. Effect picks the direction and is written into
 * the save info; DotSize is not.
 */
using Sytazo.Paint.CustomProperties;
using System.Windows.Media.Animation;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Effects.Animations
{
    /// <summary>
    /// 表示一个具有点效果的动画类。
    /// </summary>
    public class DotAnimation : DirectAnimation
    {
        /// <summary>
        /// 获取或设置点的大小。
        /// </summary>
        /// <value>点的大小。</value>
        public Size DotSize { get { return _dotSize; } set { _dotSize = value; OnPropertyChanged("DotSize"); } }

        /// <summary>
        /// 获取或设置动画特效。
        /// </summary>
        /// <value>动画特效。</value>
        public AnimationEffect Effect { get { return _effect; } set { if (_effect != value) { _effect = value; OnPropertyChanged("Effect"); } } }

        /// <summary>
        /// 用于内部构造的构造函数。
        /// </summary>
        internal DotAnimation()
        {
        }

        /// <summary>
        /// 初始化<see cref="DotAnimation"/>类的新实例。
        /// </summary>
        /// <param name="owner"><see cref="DotAnimation"/>的拥有者。</param>
        public DotAnimation(UIElement owner)
            : base(owner)
        {
        }

        /// <summary>
        /// 初始化动画的动画。
        /// </summary>
        protected override void	InitializeStoryboard()
        {
            // Each tile is DotSize in absolute units, 30 by 30 by default. The drawn content is a
            // unit square filled with a radial gradient that is opaque white out to half the
            // radius and fades to transparent at the edge. Only its alpha matters to an opacity
            // mask.
            DrawingBrush brush = new DrawingBrush()
            {
                ViewportUnits = BrushMappingMode.Absolute,
                Viewport = new Rect(0, 0, DotSize.Width, DotSize.Height),
                ViewboxUnits = BrushMappingMode.Absolute,
                Viewbox = new Rect(-1, -1, 2, 2),
                TileMode = TileMode.Tile,
                Drawing = new GeometryDrawing()
                {
                    Geometry = new RectangleGeometry(new Rect(0, 0, 1, 1)),
                    Brush = new RadialGradientBrush()
                    {
                        GradientStops = new GradientStopCollection()
                        {
                            new GradientStop()
                            {
                                Color = Colors.White,
                                Offset = 0.5
                            },
                            new GradientStop()
                            {
                                Color = Colors.Transparent,
                                Offset = 1
                            }
                        }
                    },
                }
            };
            
            // The original mask is saved only once, so building the storyboard again before
            // completion does not record the dot brush as the mask to restore.
            if (!_maskSaved)
            {
                _oldOpacityMask = Owner.OpacityMask;
                _maskSaved = true;
            }
            Owner.OpacityMask = brush;

            // The Viewbox decides how much of the unit-square drawing fills each tile. A 3-by-3
            // box from (-1,-1) shows the dot as a small spot in the middle third of the tile and
            // leaves the rest transparent. A 0.02-wide box at (0.49,0.49) lies inside the opaque
            // core, so the whole tile becomes opaque. In therefore runs from small spots to a
            // fully visible element, and any other Effect runs the reverse.
            Rect viewStart = (Effect == AnimationEffect.In) ? new Rect(-1.0, -1.0, 3.0, 3.0) : new Rect(0.49, 0.49, 0.02, 0.02);
            Rect viewEnd = (Effect == AnimationEffect.In) ? new Rect(0.49, 0.49, 0.02, 0.02) : new Rect(-1.0, -1.0, 3.0, 3.0);
            RectAnimation dotAnimation = new RectAnimation()
            {
                Duration = Duration,
                AccelerationRatio = AccelerationRatio,
                DecelerationRatio = DecelerationRatio,
                From = viewStart,
                To = viewEnd
            };

            Storyboard.SetTarget(dotAnimation, Owner);
            // The path reaches the Viewbox through OpacityMask, so it resolves only while the
            // owner's mask is the DrawingBrush set above.
            Storyboard.SetTargetProperty(dotAnimation, new PropertyPath("OpacityMask.(DrawingBrush.Viewbox)"));

            CustomStoryboard.Children.Clear();
            CustomStoryboard.Children.Add(dotAnimation);
        }

        /// <summary>
        /// 当动画完成后引发的事件。
        /// </summary>
        protected override void	OnCompleted()
        {
            // Removing the animation on OpacityMask lets the saved mask be assigned back. Clearing
            // the flag lets the next run save the mask again.
            Owner.BeginAnimation(UIElement.OpacityMaskProperty, null);
            Owner.OpacityMask = _oldOpacityMask;
            _maskSaved = false;

            base.OnCompleted();
        }

        /// <summary>
        /// 获取动画的存储的信息。
        /// </summary>
        /// <returns></returns>
        protected override AnimationSaveInfo GetSaveInfoData()
        {
            AnimationSaveInfo result = base.GetSaveInfoData();
            result.Effect = Effect;
            return result;
        }

        /// <summary>
        /// 通过存储信息还原动画。
        /// </summary>
        /// <param name="saveInfo">动画的存储信息。</param>
        protected override void	SetSaveInfoData(AnimationSaveInfo saveInfo)
        {
            // Effect is overwritten only when the save info carries a value; otherwise the current
            // direction stays.
            if (saveInfo.Effect.HasValue)
            {
                Effect = saveInfo.Effect.Value;
            }

            base.SetSaveInfoData(saveInfo);
        }

        private AnimationEffect _effect;
        private Size _dotSize = new Size(30, 30);
        private Brush _oldOpacityMask;
        private bool _maskSaved;
    }
}
