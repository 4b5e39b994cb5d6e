/*
 * Reveals or hides the owner element through a mask of tiled diamonds that open or close by
 * rotating a square. InitializeStoryboard saves the previous mask once per run and installs a
 * DrawingBrush of DiamondSize tiles, mirrored with FlipXY, as Owner.OpacityMask. It then puts a
 * single DoubleAnimation on the square's rotation angle into CustomStoryboard. OnCompleted removes
 * the mask animation and restores the saved mask.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Sytazo.IO;

namespace Sytazo.Paint.Effects.Animations
{
    /// <summary>
    /// 菱形动画
    /// </summary>
    public class DiamondAnimation : DirectAnimation
    {
        private AnimationEffect _effect;

        private Brush _oldOpacityMask;

        private bool _maskApplied;

        /// <summary>
        /// Tile size in device-independent units, because the viewport below is absolute; the
        /// default is 15x15.
        /// </summary>
        private Size _diamondSize = new Size(15, 15);

        /// <summary>
        /// 获取或设置菱形的大小
        /// </summary>
        public Size DiamondSize
        {
            get { return _diamondSize; }
            set
            {
                // Unlike Effect, this setter raises the change notification even when the size is
                // unchanged.
                _diamondSize = value;
                OnPropertyChanged("DiamondSize");
            }
        }

        /// <summary>
        /// 获取菱形形态改变方向
        /// </summary>
        public AnimationEffect Effect
        {
            get { return _effect; }
            set
            {
                if (_effect == value)
                {
                    return;
                }
                _effect = value;
                OnPropertyChanged("Effect");
            }
        }

        internal DiamondAnimation()
        {
        }

        /// <summary>
        /// 使用给定的拥有者初始化<see cref="DiamondAnimation"/>类的一个新实例.
        /// </summary>
        /// <param name="owner">使用动画的元素.</param>
        public DiamondAnimation(UIElement owner)
            : base(owner)
        {
        }

        /// <summary>
        /// 初始化本动画的故事板.
        /// </summary>
        protected override void InitializeStoryboard()
        {
            // Each tile shows the 1x1 viewbox. The white square (-1,-1)-(1,1) turns about (1,1):
            // at angle 0 it covers the whole viewbox, and at 90 it maps to (1,-1)-(3,1), outside
            // the viewbox. In between, a diagonal edge sweeps across the tile, and FlipXY mirrors
            // the neighbouring tiles into diamond shapes.
            var drawingBrush = new DrawingBrush
                {
                    ViewportUnits = BrushMappingMode.Absolute,
                    Viewport = new Rect(0, 0, DiamondSize.Width, DiamondSize.Height),
                    TileMode = TileMode.FlipXY,
                    Viewbox = new Rect(0, 0, 1, 1),
                    ViewboxUnits = BrushMappingMode.Absolute,
                    Drawing = new GeometryDrawing
                        {
                            Brush = Brushes.White,
                            Geometry = new RectangleGeometry(
                                new Rect(-1, -1, 2, 2),
                                0,
                                0,
                                new RotateTransform
                                {
                                    CenterX = 1,
                                    CenterY = 1,
                                    Angle = 90
                                })
                        }
                };
            // Saved once per run so that a rebuild does not record this class's own brush as the
            // original.
            if (!_maskApplied)
            {
                _oldOpacityMask = Owner.OpacityMask;
                _maskApplied = true;
            }
            Owner.OpacityMask = drawingBrush;
            // In turns the square from 90 to 0, so the mask goes from empty to full and the owner
            // appears; Out turns it from 0 to 90.
            var animation = new DoubleAnimation
                            {
                                Duration = Duration,
                                AccelerationRatio = AccelerationRatio,
                                DecelerationRatio = DecelerationRatio,
                                From = Effect == AnimationEffect.In ? 90 : 0,
                                To = Effect == AnimationEffect.In ? 0 : 90
                            };
            Storyboard.SetTarget(animation, Owner);
            // The attached-property syntax walks brush, drawing, geometry and transform down to
            // the RotateTransform.Angle created above.
            Storyboard.SetTargetProperty(
                animation,
                new PropertyPath(
                    "OpacityMask.(DrawingBrush.Drawing).(GeometryDrawing.Geometry).(RectangleGeometry.Transform).(RotateTransform.Angle)"));
            // Cleared first so that repeated builds hold only this one animation.
            CustomStoryboard.Children.Clear();
            CustomStoryboard.Children.Add(animation);
        }

        protected override void OnCompleted()
        {
            // Drops the animations on OpacityMask so the restored brush is the one shown, then
            // resets _maskApplied for the next run.
            Owner.BeginAnimation(UIElement.OpacityMaskProperty, null);
            Owner.OpacityMask = _oldOpacityMask;
            _maskApplied = false;
            base.OnCompleted();
        }

        /// <summary>
        /// 获取需要被序列化的中间对象
        /// </summary>
        protected override AnimationSaveInfo GetSaveInfoData()
        {
            var data = base.GetSaveInfoData();

            data.Effect = Effect;

            return data;
        }

        /// <summary>
        /// 用指定的信息设置数据
        /// </summary>
        /// <param name="saveInfo">需要反序列化的中间对象</param>
        protected override void SetSaveInfoData(AnimationSaveInfo saveInfo)
        {
            // Effect is overwritten only when the save info carries one, and the base data is
            // applied afterwards.
            if (saveInfo.Effect != null)
            {
                Effect = saveInfo.Effect.Value;
            }

            base.SetSaveInfoData(saveInfo);
        }
    }
}
