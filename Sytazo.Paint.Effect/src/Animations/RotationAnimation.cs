/*
 * Rotates the owner element about a chosen point, from a start angle to an end angle, using a WPF
 * storyboard. InitializeStoryboard wraps the element's existing render transform and a new
 * RotateTransform in a TransformGroup, then fills the inherited CustomStoryboard with one angle
 * animation that targets the second member of that group. GetObjectData and SetObjectData write
 * and read the two angles and the centre under fixed keys, after the base class handles its own
 * fields.
 */
using Sytazo.Windows.Storage;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Sytazo.Paint.Effect.Animations
{
    /// <summary>
    /// 角度变化动画，以某点为中心旋转
    /// </summary>
    public class RotationAnimation : DirectAnimation
    {
        /// <summary>
        /// 获取或设置起始角度
        /// </summary>
        public float StartAngle
        {
            get; set;
        }

        /// <summary>
        /// 获取或设置结束角度
        /// </summary>
        public float EndAngle
        {
            get; set;
        }

        /// <summary>
        /// 获取或设置旋转中心点
        /// </summary>
        public Point RotationCenter
        {
            get; set;
        }

        internal RotationAnimation() : base()
        {
        }

        /// <summary>
        /// 初始化 RotationAnimation 类的新实例
        /// </summary>
        /// <param name="owner">绑定 Storyboard 的元素</param>
        public RotationAnimation(UIElement owner) : base(owner)
        {
        }

        /// <summary>
        /// 初始化动画信息
        /// </summary>
        protected override void InitializeStoryboard()
        {
            // 创建旋转的变化器
            Transform startTransform = Owner.RenderTransform;
            // The centre is set once here. Changing RotationCenter after initialization does not
            // move the rotation until InitializeStoryboard runs again.
            RotateTransform rotate = new RotateTransform()
            {
                CenterX = this.RotationCenter.X,
                CenterY = this.RotationCenter.Y
            };
            // The group applies its children in order, so the element keeps its earlier transform
            // and is then rotated about RotationCenter in that transformed space.
            TransformGroup transgroup = new TransformGroup();
            transgroup.Children.Add(startTransform);
            transgroup.Children.Add(rotate);
            Owner.RenderTransform = transgroup;

            // 创建角度变化时间
            DoubleAnimation animX = new DoubleAnimation();
            Storyboard.SetTarget(animX, Owner);
            // Index [1] points at the RotateTransform because it was added second. Reordering the
            // Add calls above would point the animation at the wrong transform.
            Storyboard.SetTargetProperty(animX, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(RotateTransform.Angle)"));
            animX.From = this.StartAngle;
            animX.To = this.EndAngle;

            // 初始化故事板
            CustomStoryboard.Duration = this.Duration;
            // Stop lets the angle fall back to the RotateTransform's own value, 0, when the
            // storyboard ends. For example, 0 to 90 degrees ends with the element shown unrotated.
            CustomStoryboard.FillBehavior = FillBehavior.Stop;
            // The storyboard object is reused, so clearing it keeps an earlier angle animation
            // from running alongside the new one.
            CustomStoryboard.Children.Clear();
            CustomStoryboard.Children.Add(animX);
        }

        #region ISavable

        public override SaveInfo GetObjectData()
        {
            SaveInfo info = base.GetObjectData();

            // Angles are stored as doubles, so SetObjectData casts them back to float.
            info.SetDouble("StartAngle", this.StartAngle);
            info.SetDouble("EndAngle", this.EndAngle);

            info.SetPoint("RotationCenter", this.RotationCenter);

            return info;
        }

        public override void SetObjectData(SaveInfo info)
        {
            base.SetObjectData(info);

            // These keys must match the ones written in GetObjectData, or the saved values are not
            // found.
            this.StartAngle = (float)info.GetDouble("StartAngle", 0);
            this.EndAngle = (float)info.GetDouble("EndAngle", 0);

            this.RotationCenter = info.GetPoint("RotationCenter", default(Point));
        }

        #endregion
    }
}
