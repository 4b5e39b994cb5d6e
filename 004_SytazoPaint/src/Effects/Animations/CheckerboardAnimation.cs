/*
 * Reveals or hides the owner element through a tiled checkerboard opacity mask.
 * InitializeStoryboard builds a white geometry of three rectangles inside a 2x2 viewbox and tiles
 * it five times along each side of the owner. It installs that brush as Owner.OpacityMask and
 * fills the shared CustomStoryboard with three RectAnimation objects that grow or shrink the
 * rectangles. The owner's previous mask stays in _oldMaskBrush until OnCompleted removes the mask
 * animations and writes it back. Effect and Direction pick the start and end rectangles and are
 * carried through save info.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Sytazo.IO;

namespace Sytazo.Paint.Effects.Animations
      
{
    /// <summary>
    /// 棋盘方向
    /// </summary>
    public enum AnimationDirection : byte
    {
        /// <summary>
        /// 水平的
        /// </summary>
        Horizontal,

        /// <summary>
        /// 垂直的
        /// </summary>
        Vertical
    }

    /// <summary>
    /// 棋盘动画
    /// </summary>
    public class CheckerboardAnimation : DirectAnimation
    {
        private AnimationEffect _effect;

        private AnimationDirection _direction;

        /// <summary>
        /// Mask the owner had before the first InitializeStoryboard call of a run; OnCompleted puts
        /// it back.
        /// </summary>
        private Brush _oldMaskBrush;

        /// <summary>
        /// True from the first InitializeStoryboard call until OnCompleted, so a second storyboard
        /// build does not overwrite _oldMaskBrush with this class's own checker brush.
        /// </summary>
        private bool _maskApplied;

        /// <summary>
        /// 获取或设置棋盘变化方向
        /// </summary>
        public AnimationDirection Direction
        {
            get { return _direction; }
            set
            {
                // Raises the change notification only on a real change; the new value is read on
                // the next InitializeStoryboard call.
                if (_direction != value)
                {
                    _direction = value;
                    OnPropertyChanged("Direction");
                }
            }
        }

        /// <summary>
        /// 获取或设置执行动画的动作
        /// </summary>
        public AnimationEffect Effect
        {
            get { return _effect; }
            set
            {
                if (_effect != value)
                {
                    _effect = value;
                    OnPropertyChanged("Effect");
                }
            }
        }

        /// <summary>
        /// Effect and Direction keep their default values, In and Horizontal.
        /// </summary>
        internal CheckerboardAnimation()
        {
        }

        /// <summary>
        /// 使用给定的拥有者初始化<see cref="CheckerboardAnimation"/>类的一个新实例.
        /// </summary>
        /// <param name="owner">使用动画的元素.</param>
        public CheckerboardAnimation(UIElement owner)
            : base(owner)
        {

        }

        /// <summary>
        /// 初始化本动画的故事板.
        /// </summary>
        protected override void InitializeStoryboard()
        {
            // Rectangles are in the 2x2 viewbox: (0,0) is the top strip, and (0,1) and (1,1) are
            // the two bottom cells. For Horizontal In they start at zero width and grow to widths
            // 2, 1 and 1, which fills the tile.
            var rect0 = new Rect(0, 0, 0, 1);
            var rect1 = new Rect(0, 1, 0, 1);
            var rect2 = new Rect(1, 1, 0, 1);
            var rect0To = new Rect(0, 0, 2, 1);
            var rect1To = new Rect(0, 1, 1, 1);
            var rect2To = new Rect(1, 1, 1, 1);

            // Out swaps the start and end rectangles, so the filled tile shrinks back to zero
            // width.
            if (Effect == AnimationEffect.Out)
            {
                rect0 = new Rect(0, 0, 2, 1);
                rect1 = new Rect(0, 1, 1, 1);
                rect2 = new Rect(1, 1, 1, 1);
                rect0To = new Rect(0, 0, 0, 1);
                rect1To = new Rect(0, 1, 0, 1);
                rect2To = new Rect(1, 1, 0, 1);
            }

            // Vertical uses the same pattern transposed: rect0 is the left column growing to
            // height 2, and the other two are the right-hand cells growing to height 1. This block
            // replaces both earlier choices, which is why Out is tested again inside it.
            if (Direction == AnimationDirection.Vertical)
            {
                rect0 = new Rect(0, 0, 1, 0);
                rect1 = new Rect(1, 0, 1, 0);
                rect2 = new Rect(1, 1, 1, 0);
                rect0To = new Rect(0, 0, 1, 2);
                rect1To = new Rect(1, 0, 1, 1);
                rect2To = new Rect(1, 1, 1, 1);

                if (Effect == AnimationEffect.Out)
                {
                    rect0 = new Rect(0, 0, 1, 2);
                    rect1 = new Rect(1, 0, 1, 1);
                    rect2 = new Rect(1, 1, 1, 1);
                    rect0To = new Rect(0, 0, 1, 0);
                    rect1To = new Rect(1, 0, 1, 0);
                    rect2To = new Rect(1, 1, 1, 0);
                }
            }

            // The rectangles become children 0, 1 and 2, and the property paths at the end of the
            // method index them in this order.
            var tmpGeo = new GeometryGroup
            {
                Children =
                    new GeometryCollection
                        {
                            new RectangleGeometry(rect0),
                            new RectangleGeometry(rect1),
                            new RectangleGeometry(rect2)
                        }
            };
            // The absolute 2x2 viewbox is drawn into a tile 0.2 of the owner's bounds, so the
            // pattern repeats 5 times in each direction. White areas keep the owner visible and
            // uncovered areas make it transparent.
            var drawingBrush = new DrawingBrush
                {
                    TileMode = TileMode.Tile,
                    Viewbox = new Rect(0, 0, 2, 2),
                    ViewboxUnits = BrushMappingMode.Absolute,
                    Viewport = new Rect(0, 0, 0.2, 0.2),
                    ViewportUnits = BrushMappingMode.RelativeToBoundingBox,
                    Drawing = new GeometryDrawing(Brushes.White, null, tmpGeo)
                };
            // The original mask is captured only once per run; see _maskApplied.
            if (!_maskApplied)
            {
                _oldMaskBrush = Owner.OpacityMask;
                _maskApplied = true;
            }
            Owner.OpacityMask = drawingBrush;

            // Example for a 2 s Duration under In: rect0 animates over 0-2 s, rect2 over 0-1 s and
            // rect1 over 1-2 s. One bottom cell fills before the other while the long strip grows
            // across both halves.
            double sec = Duration.TotalSeconds;
            // From is null, so each animation starts from the rectangle currently in the geometry,
            // which is the start rectangle chosen above.
            var animation1 = new RectAnimation
            {
                From = null,
                To = rect0To,
                Duration = TimeSpan.FromSeconds(sec),
                BeginTime = TimeSpan.FromSeconds(0),
                AccelerationRatio = AccelerationRatio,
                DecelerationRatio = DecelerationRatio
            };
            var animation2 = new RectAnimation
            {
                From = null,
                To = rect1To,
                Duration = TimeSpan.FromSeconds(sec / 2),
                BeginTime = TimeSpan.FromSeconds(sec / 2),
                AccelerationRatio = AccelerationRatio,
                DecelerationRatio = DecelerationRatio
            };
            var animation3 = new RectAnimation
            {
                From = null,
                To = rect2To,
                Duration = TimeSpan.FromSeconds(sec / 2),
                BeginTime = TimeSpan.FromSeconds(0),
                AccelerationRatio = AccelerationRatio,
                DecelerationRatio = DecelerationRatio
            };
            // Out reverses the order of the two short animations, so rect1 shrinks during the
            // first half and rect2 during the second.
            if (Effect == AnimationEffect.Out)
            {
                animation2.BeginTime = TimeSpan.FromSeconds(0);
                animation3.BeginTime = TimeSpan.FromSeconds(sec / 2);
            }

            // All three animations target Owner and reach the rectangles through OpacityMask, so
            // the checker brush has to be installed on Owner before the storyboard runs.
            Storyboard.SetTarget(animation1, Owner);
            Storyboard.SetTarget(animation2, Owner);
            Storyboard.SetTarget(animation3, Owner);
            Storyboard.SetTargetProperty(
                animation1,
                new PropertyPath("OpacityMask.Drawing.Geometry.Children[0].Rect"));
            Storyboard.SetTargetProperty(
                animation2,
                new PropertyPath("OpacityMask.Drawing.Geometry.Children[1].Rect"));
            Storyboard.SetTargetProperty(
                animation3,
                new PropertyPath("OpacityMask.Drawing.Geometry.Children[2].Rect"));
            // Clearing first lets InitializeStoryboard run repeatedly without piling up animations
            // from earlier builds.
            CustomStoryboard.Children.Clear();
            CustomStoryboard.Children.Add(animation1);
            CustomStoryboard.Children.Add(animation2);
            CustomStoryboard.Children.Add(animation3);
        }

        protected override void OnCompleted()
        {
            // Removing the animations on OpacityMask first makes the restored brush, not the
            // animated one, the value that is shown.
            Owner.BeginAnimation(UIElement.OpacityMaskProperty, null);
            Owner.OpacityMask = _oldMaskBrush;
            // Reset so that the next run captures the mask again.
            _maskApplied = false;
            base.OnCompleted();
        }

        /// <summary>
        /// 获取需要被序列化的中间对象
        /// </summary>
        protected override AnimationSaveInfo GetSaveInfoData()
        {
            // Adds Effect and Direction to the save info produced by the base class.
            var data = base.GetSaveInfoData();

            data.Effect = Effect;
            data.Direction = Direction;

            return data;
        }

        /// <summary>
        /// 用指定的信息设置数据
        /// </summary>
        /// <param name="saveInfo">需要反序列化的中间对象</param>
        protected override void SetSaveInfoData(AnimationSaveInfo saveInfo)
        {
            // Only values present in the save info overwrite the current settings, and the base
            // data is applied after them.
            if (saveInfo.Direction != null)
            {
                Direction = saveInfo.Direction.Value;
            }
            if (saveInfo.Effect != null)
            {
                Effect = saveInfo.Effect.Value;
            }

            base.SetSaveInfoData(saveInfo);
        }
    }
}
