/*
 * Moves the owner element along Path by animating an extra translation placed in front of its
 * existing RenderTransform. InitializeStoryboard wraps the current transform in a group and drives
 * the group's first child with X and Y path animations, and OnCompleted puts the original
 * transform back. Separately, GoToPlayedState and BackToPreparingState jump the owner's Location
 * to the path's end point and back without playing anything, and they act only on owners that are
 * Element. Path is a single instance, created in each constructor and refilled in place when
 * restoring.
 */
using System.Linq;
using System.Windows.Media.Animation;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Effects.Animations
{
    /// <summary>
    /// 表示沿路径方向移动的动画。
    /// </summary>
    public class PathAnimation : DirectAnimation, IAnimationState
    {
        /// <summary>
        /// 获取或设置路径动画的路径。
        /// </summary>
        /// <value>路径动画的路径。</value>
        public PathGeometry Path { get; }

        /// <summary>
        /// 用于内部构造的构造函数。
        /// </summary>
        internal PathAnimation()
        {
            Path = new PathGeometry();
        }

        /// <summary>
        /// 初始化<see cref="PathAnimation"/>类的新实例。
        /// </summary>
        /// <param name="owner">动画的拥有者<see cref="PathAnimation"/>。</param>
        public PathAnimation(UIElement owner)
            : base(owner)
        {
            Path = new PathGeometry();
        }

        /// <summary>
        /// 回到准备状态。
        /// </summary>
        public void BackToPreparingState()
        {
            // Nothing happens unless GoToPlayedState has stored a location. The stored value is
            // cleared after use, so a second call does nothing.
            if (_oldLocation.HasValue)
            {
                Element owner = Owner as Element;
                if (owner != null)
                {
                    owner.Location = _oldLocation.Value;
                }

                _oldLocation = null;
            }
        }

        /// <summary>
        /// 进入播放状态。
        /// </summary>
        public void GoToPlayedState()
        {
            // The end of the path is treated as an offset from the current Location. For example,
            // Location (10,20) and a last path point of (50,-5) give a new Location of (60,15). An
            // empty path or a non-Element owner leaves both Location and the saved value
            // untouched.
            Point[] points = GeometryHelper.GetPoints(Path).ToArray();
            if (points.Any())
            {
                Element owner = Owner as Element;
                if (owner != null)
                {
                    _oldLocation = owner.Location;
                    var x = owner.Location.X + points.Last().X;
                    var y = owner.Location.Y + points.Last().Y;
                    owner.Location = new Point(x, y);
                }
            }
        }

        /// <summary>
        /// 初始化动画的动画集。
        /// </summary>
        protected override void	InitializeStoryboard()
        {
            // The translation is child 0 and the old transform is child 1. A TransformGroup
            // applies its children in order, so the path offset is applied before the element's
            // own transform. The property paths below index child 0 and must follow this order.
            _oldTransform = Owner.RenderTransform;
            var translate = new TranslateTransform();
            var transformGroup = new TransformGroup();
            transformGroup.Children.Add(translate);
            transformGroup.Children.Add(_oldTransform);
            Owner.RenderTransform = transformGroup;

            // X and Y are separate DoubleAnimationUsingPath instances that share the same geometry
            // and timing, and each reads one coordinate of the moving point along the path.
            DoubleAnimationUsingPath pathAnimationX = new DoubleAnimationUsingPath()
            {
                PathGeometry = Path,
                Duration = Duration,
                Source = PathAnimationSource.X,
                AccelerationRatio = AccelerationRatio,
                DecelerationRatio = DecelerationRatio
            };

            DoubleAnimationUsingPath pathAnimationY = new DoubleAnimationUsingPath()
            {
                PathGeometry = Path,
                Duration = Duration,
                Source = PathAnimationSource.Y,
                AccelerationRatio = AccelerationRatio,
                DecelerationRatio = DecelerationRatio
            };

            Storyboard.SetTarget(pathAnimationX, Owner);
            Storyboard.SetTargetProperty(pathAnimationX, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[0].(TranslateTransform.X)"));

            Storyboard.SetTarget(pathAnimationY, Owner);
            Storyboard.SetTargetProperty(pathAnimationY, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[0].(TranslateTransform.Y)"));

            CustomStoryboard.Children.Clear();
            CustomStoryboard.Children.Add(pathAnimationX);
            CustomStoryboard.Children.Add(pathAnimationY);
        }

        /// <summary>
        /// 动画完成后引发的事件。
        /// </summary>
        protected override void OnCompleted()
        {
            // Clearing animations on RenderTransform first allows the original transform to be
            // assigned back, which drops the temporary group.
            Owner.BeginAnimation(UIElement.RenderTransformProperty, null);
            Owner.RenderTransform = _oldTransform;
            base.OnCompleted();
        }

        /// <summary>
        /// 获取动画的存储信息。
        /// </summary>
        /// <returns></returns>
        protected override AnimationSaveInfo GetSaveInfoData()
        {
            AnimationSaveInfo result = base.GetSaveInfoData();
            result.Path = Path;
            return result;
        }

        /// <summary>
        /// 通过存储信息还原动画。
        /// </summary>
        /// <param name="saveInfo">动画的存储信息。</param>
        protected override void	SetSaveInfoData(AnimationSaveInfo saveInfo)
        {
            // Path keeps its identity: because the property is getter-only, its figures are
            // replaced with the saved geometry instead of the property being reassigned.
            Path.Figures.Clear();
            Path.AddGeometry(saveInfo.Path);
            base.SetSaveInfoData(saveInfo);
        }

        private Transform _oldTransform;
        private Point? _oldLocation;
    }
}
