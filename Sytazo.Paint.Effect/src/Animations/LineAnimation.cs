/*
 * Moves the owner along a straight segment by keeping the inherited PathPoints list at exactly two
 * entries, start and end, created at construction. Setting either point writes it into its slot,
 * so the next Begin follows the current properties. Both points default to the origin, including
 * when loading finds no saved value.
 */
using System.Windows;
using System.Windows.Media.Animation;
using Sytazo.Windows.Storage;

namespace Sytazo.Paint.Effect.Animations
{
    /// <summary>
    /// 直线动画
    /// </summary>
    public class LineAnimation : PathAnimation
    {
        internal LineAnimation()
        {
            Initialize();
        }

        public LineAnimation(UIElement owner) : base(owner)
        {
            Initialize();
        }

        public Point StartPoint
        {
            get { return _startPoint; }
            set
            {
                if (_startPoint != value)
                {
                    _startPoint = value;
                    PathPoints[0] = StartPoint;
                    OnPropertyChanged("StartPoint");
                }
            }
        }

        public Point EndPoint
        {
            get { return _endPoint; }
            set
            {
                if (_endPoint != value)
                {
                    _endPoint = value;
                    PathPoints[1] = EndPoint;
                    OnPropertyChanged("EndPoint");
                }
            }
        }

        public override SaveInfo GetObjectData()
        {
            var info = base.GetObjectData();
            info.SetPoint("StartPoint", StartPoint);
            info.SetPoint("EndPoint", EndPoint);
            return info;
        }

        public override void SetObjectData(SaveInfo info)
        {
            base.SetObjectData(info);
            StartPoint = info.GetPoint("StartPoint", new Point(0, 0));
            EndPoint = info.GetPoint("EndPoint", new Point(0, 0));
        }

        private void Initialize()
        {
            // Both slots must exist before either setter runs, because StartPoint and EndPoint
            // write to index 0 and index 1.
            PathPoints.Add(StartPoint);
            PathPoints.Add(EndPoint);
        }

        private Point _startPoint;
        private Point _endPoint;
    }
}
