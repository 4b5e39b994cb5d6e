/*
 * Plays a fire effect over its owner. A FireGenerator heightmap is stepped on each render and
 * drawn as an 8-bit indexed bitmap with the fire palette, stretched to the drawing area.
 * DistributeTime derives the timing from Duration at construction and after every property change.
 * Once the elapsed time passes Duration minus PutOutTime, the generator is told to die down until
 * Stop. Begin creates a fresh generator each time, and rendering uses it, so Begin must run before
 * the first frame.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;
using Sytazo.Storage;

namespace Sytazo.Paint.Animation.Effects.Animations
{
    /// <summary>
    /// 火点燃动画。
    /// </summary>
    public class FireAnimation : AttachedAnimation
    {
        bool m_putout = false;
        //动画播放结束前 PutOutTime 开始让火焰熄灭
        TimeSpan m_putOutTime;
        /// <summary>
        /// Only DistributeTime writes this; the equality check means an unchanged value raises no
        /// notification, which also ends any re-entry through the PropertyChanged handler.
        /// </summary>
        public TimeSpan PutOutTime
        {
            get { return m_putOutTime; }
            private set
            {
                if (m_putOutTime != value)
                {
                    m_putOutTime = value;
                    OnPropertyChanged(nameof(PutOutTime));
                }
            }
        }
        readonly BitmapPalette m_firePalette;
        FireGenerator m_fireGenerator;

        internal FireAnimation()
        {
            m_firePalette = FireGenerator.SetupFirePalette();
            DistributeTime();
            PropertyChanged += (sender, e) =>
            {
                DistributeTime();
            };
        }

        public FireAnimation(FrameworkElement owner) : base(owner)
        {
            m_firePalette = FireGenerator.SetupFirePalette();
            DistributeTime();
            PropertyChanged += (sender, e) =>
            {
                DistributeTime();
            };
        }

        protected override void OnTimerTick(object sender, EventArgs e)
        {
            // Once set, m_putout stays true for the rest of the play; Stop clears it for the next
            // Begin.
            if (ElapsedTime > Duration - PutOutTime && m_putout == false)
            {
                //启动熄灭火焰的过程
                m_putout = true;
            }

            base.OnTimerTick(sender, e);
        }

        protected override void OnRendering(DrawingContext drawingContext, Size size)
        {
            // The heightmap advances one step per frame. The bitmap stride equals Width because
            // Indexed8 uses one byte per pixel.
            m_fireGenerator.UpdateFire(m_putout);

            //根据高度图绘制火焰
            var fireBitmap = BitmapSource.Create(m_fireGenerator.Width, m_fireGenerator.Height,
                FireGenerator.Dpi, FireGenerator.Dpi, PixelFormats.Indexed8, m_firePalette,
                m_fireGenerator.FireData, m_fireGenerator.Width);
            drawingContext.DrawImage(fireBitmap, new Rect(0, 0, size.Width, size.Height));
        }

        public override void Begin()
        {
            m_fireGenerator = new FireGenerator(FireGenerator.FireWidth, FireGenerator.FireHeight);
            base.Begin();
        }

        public override void Stop()
        {
            // Cleared so the next Begin starts with a fire that is not dying.
            m_putout = false;
            base.Stop();
        }

        private void DistributeTime()
        {
            // Duration is split into 300 ticks, and putting out starts FireHeight ticks before the
            // end: Duration 3000 ms gives a 10 ms tick and a PutOutTime of FireHeight × 10 ms.
            TimerInterval = TimeSpan.FromMilliseconds(Duration.TotalMilliseconds / 300);
            PutOutTime = TimeSpan.FromMilliseconds(TimerInterval.TotalMilliseconds * FireGenerator.FireHeight);
        }
    }
}
