/*
 * A polyline animation restricted to a straight line. StartPoint and EndPoint are mirrored into
 * the first and second entries of the inherited Points collection, which the base class animates
 * along. The constructors add those two entries so the property setters can write by index, and
 * restoring resynchronises the two fields from Points.
 */
using System.Windows.Media.Animation;
using System.Windows;

namespace Sytazo.Paint.Effects.Animations
{
    /// <summary>
    /// 表示线条动画类。
    /// </summary>
    public class LineAnimation : PolylineAnimation
    {
        private Point _startPoint;
        /// <summary>
        /// 获取或设置动画的起始信息。
        /// </summary>
        /// <value>线条的起始位置。</value>
        public Point StartPoint
        {
            get
            {
                return _startPoint;
            }
            set
            {
                // Only a changed value updates Points and raises the notification.
                if (_startPoint != value)
                {
                    _startPoint = value;
                    Points[0] = value;
                    OnPropertyChanged("StartPoint");
                }
            }
        }

        private Point _endPoint;
        /// <summary>
        /// 获取或设置动画的终点。
        /// </summary>
        /// <value>线条的终点。</value>
        public Point EndPoint
        {
            get
            {
                return _endPoint;
            }
            set
            {
                if (_endPoint != value)
                {
                    _endPoint = value;
                    Points[1] = value;
                    OnPropertyChanged("EndPoint");
                };
            }
        }

        /// <summary>
        /// 用于内部构造的构造函数。
        /// </summary>
        internal LineAnimation()
        {
            Initialize();
        }

        /// <summary>
        /// 初始化<see cref="LineAnimation"/>类的新实例。
        /// </summary>
        /// <param name="owner">动画的拥有者。</param>
        public LineAnimation(UIElement owner)
            : base(owner)
        {
            Initialize();
        }

        /// <summary>
        /// 通过存储信息还原动画。
        /// </summary>
        /// <param name="saveInfo">动画的存储信息。</param>
        protected override void SetSaveInfoData(AnimationSaveInfo saveInfo)
        {
            base.SetSaveInfoData(saveInfo);
            // The fields are read from Points after the base call and are assigned directly rather
            // than through the setters, so restoring writes nothing back into Points and raises no
            // change notification.
            _startPoint = Points[0];
            _endPoint = Points[1];
        }

        private void Initialize()
        {
            // Both points are (0,0) at this stage. Without these two entries, the setters'
            // Points[0] and Points[1] would have no element to replace.
            Points.Add(StartPoint);
            Points.Add(EndPoint);
        }
    }
}
