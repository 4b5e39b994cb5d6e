/*
 * Turns a list of key points plus Bezier segment information into the PathGeometry that the base
 * path animation follows. Points and Beziers are the editable state, and UpdatePath regenerates
 * Path from them just before the storyboard is built or the animation is saved, so Path always
 * reflects the latest points. Restoring works the other way: the saved path data is parsed back
 * into key points and Bezier info, and then the base class reloads Path itself.
 */
using Sytazo.Paint.CustomProperties;
using Sytazo.Paint.Shapes;
using System.Linq;
using System.Windows.Media.Animation;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Effects.Animations
{
    /// <summary>
    /// 表示沿曲线移动的<see cref="PathAnimation"/>类。
    /// </summary>
    public class CurveAnimation : PathAnimation
    {
        /// <summary>
        /// 获取用于确定动画路径的点。
        /// </summary>
        /// <value>确定动画路径的点。</value>
        public PointCollection Points { get; private set; }

        /// <summary>
        /// 获取或设置用于确定动画路径的贝塞尔曲线的信息。
        /// </summary>
        /// <value>贝塞尔曲线的信息。</value>
        public BezierInfos Beziers { get; set; }

        /// <summary>
        /// 用于内部构造的构造函数。
        /// </summary>
        internal CurveAnimation()
        {
            // Both constructors must create the collections, because UpdatePath and
            // SetSaveInfoData use them without null checks.
            Initialize();
        }

        /// <summary>
        /// 初始化<see cref="CurveAnimation"/>类的新实例。
        /// </summary>
        /// <param name="owner">动画的拥有者<see cref="CurveAnimation"/>类型。</param>
        public CurveAnimation(UIElement owner)
            : base(owner)
        {
            Initialize();
        }

        /// <summary>
        /// 初始化动画的动画集。
        /// </summary>
        protected override void InitializeStoryboard()
        {
            // Path has to be rebuilt before the base call, because the base builds its path
            // animations from Path.
            UpdatePath();
            base.InitializeStoryboard();
        }

        /// <summary>
        /// 获取动画的存储的信息。
        /// </summary>
        /// <returns></returns>
        protected override AnimationSaveInfo GetSaveInfoData()
        {
            UpdatePath();
            return base.GetSaveInfoData();
        }

        /// <summary>
        /// 通过存储信息还原动画。
        /// </summary>
        /// <param name="saveInfo">动画的存储信息。</param>
        protected override void SetSaveInfoData(AnimationSaveInfo saveInfo)
        {
            BezierInfos beziers;
            // Parsing returns the key points and fills beziers as an out value. The old
            // collections are emptied and Points is refilled in place, so the same PointCollection
            // instance stays in use.
            var keyPoints = GeometryHelper.GetKeyPointsFromData(saveInfo.Path.Value, out beziers);
            Points.Clear();
            Beziers.BezierIndexList?.Clear();
            Beziers.BezierTypes?.Clear();
            keyPoints.ForEach(Points.Add);
            Beziers = beziers;
            base.SetSaveInfoData(saveInfo);
        }

        private void Initialize()
        {
            Points = new PointCollection();
            Beziers = new BezierInfos();
        }

        private void UpdatePath()
        {
            Path.Figures.Clear();
            // Figures are cleared first so that the new curve replaces the previous one instead of
            // being added to it.
            Path.AddGeometry(GeometryHelper.GetBezierGeometry(Points.ToList(), Beziers, false));
        }
    }
}
