/*
 * Burns the owner away or into view. It draws the same kind of indexed-palette fire over the
 * owner, while a two-stop gradient opacity mask on the owner sweeps from bottom to top once the
 * fire starts to die. Begin saves the owner's current OpacityMask, installs the gradient and
 * restarts the generator, and Stop puts the saved mask back. DistributeTime recomputes the tick
 * and put-out timing from Duration at construction and on every property change. Effect decides
 * whether the owner is revealed (In) or erased (Out).
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Sytazo.Paint.Framework.Animations;
using Sytazo.Storage;

namespace Sytazo.Paint.Animation.Effects.Animations
{
    /// <summary>
    /// 火擦除动画。
    /// </summary>
    public class FireEraseAnimation : AttachedAnimation
    {
        /// <summary>
        /// Mask step per tick, 1/FireHeight, so FireHeight ticks carry the stops across the whole
        /// height.
        /// </summary>
        double _addPosition;
        AnimationEffect _effect;
        bool m_putout = false;
        //动画播放结束前 PutOutTime 开始让火焰熄灭
        TimeSpan m_putOutTime;
        readonly BitmapPalette m_firePalette;
        FireGenerator m_fireGenerator;
        //保存APP原有的纹理以便恢复
        Brush _appBrush;
        //画笔纹理
        LinearGradientBrush linearBrush;
        /// <summary>
        /// With both stops at one offset the mask has a hard edge: offsets below it take the white
        /// (opaque) stop and offsets above it the transparent one.
        /// </summary>
        GradientStop _whiteGradientStop;
        GradientStop _transparentGradientStop;

        public AnimationEffect Effect
        {
            get => _effect;
            set
            {
                if (_effect != value)
                {
                    _effect = value;
                    OnPropertyChanged(nameof(Effect));
                }
            }
        }

        internal FireEraseAnimation()
        {
            m_firePalette = FireGenerator.SetupFirePalette();
            PropertyChanged += (sender, e) =>
            {
                DistributeTime();
            };
            DistributeTime();
            InitializeOpactiMask();
        }

        public FireEraseAnimation(FrameworkElement owner) : base(owner)
        {
            m_firePalette = FireGenerator.SetupFirePalette();
            PropertyChanged += (sender, e) =>
            {
                DistributeTime();
            };
            DistributeTime();
            InitializeOpactiMask();
        }

        private void DistributeTime()
        {
            _addPosition = 1.0 / FireGenerator.FireHeight;
            // Ticks are 2.5 times the 1/300 share, so Duration 3000 ms gives 25 ms. Exactly
            // FireHeight ticks remain after putting out starts, which matches the mask's
            // FireHeight steps.
            TimerInterval = TimeSpan.FromMilliseconds(Duration.TotalMilliseconds / 300 * 2.5);
            m_putOutTime = TimeSpan.FromMilliseconds(TimerInterval.TotalMilliseconds * FireGenerator.FireHeight);
        }

        protected override void OnTimerTick(object sender, EventArgs e)
        {
            if (ElapsedTime > Duration - m_putOutTime && m_putout == false)
            {
                //启动熄灭火焰的过程
                m_putout = true;
                // Starting at −_addPosition lets the addition below, in the same tick, put the
                // edge at 0 first.
                _whiteGradientStop.Offset = -_addPosition;
                _transparentGradientStop.Offset = -_addPosition;
                if (Effect == AnimationEffect.Out)
                {
                    // The 0.0001 nudge puts the white stop just above the transparent one. The
                    // opaque side then moves to the top, so the owner disappears from the bottom
                    // up instead of appearing.
                    _whiteGradientStop.Offset += 0.0001;
                }
            }

            if (m_putout == true)
            {
                // Each tick moves both stops up one step; the edge reaches 1 after FireHeight
                // ticks.
                _whiteGradientStop.Offset += _addPosition;
                _transparentGradientStop.Offset += _addPosition;
            }

            base.OnTimerTick(sender, e);
        }

        protected override void OnRendering(DrawingContext drawingContext, Size size)
        {
            m_fireGenerator.UpdateFire(m_putout);

            //根据高度图绘制火焰
            var fireBitmap = BitmapSource.Create(m_fireGenerator.Width, m_fireGenerator.Height,
                FireGenerator.Dpi, FireGenerator.Dpi, PixelFormats.Indexed8, m_firePalette,
                m_fireGenerator.FireData, m_fireGenerator.Width);
            drawingContext.DrawImage(fireBitmap, new Rect(0, 0, size.Width, size.Height));
        }

        public override void Begin()
        {
            //解决连续两次启动动画为白纸
            if (m_fireGenerator != null)
            {
                // An earlier Begin may have left the gradient on the owner. Restoring the saved
                // mask first keeps ApplyOpacityMask from saving the gradient itself as the owner's
                // original.
                m_putout= false;
                Owner.OpacityMask = _appBrush;
            }
            ApplyOpacityMask();
            m_fireGenerator = new FireGenerator(FireGenerator.FireWidth, FireGenerator.FireHeight);
            // The new generator is advanced FireHeight steps before playback, so the first frame
            // already shows that many steps of fire.
            for (int i = 0; i < FireGenerator.FireHeight; i++)
            {
                m_fireGenerator.UpdateFire(false);
            }
            base.Begin();
        }

        public override void Stop()
        {
            m_putout = false;
            //恢复app画笔动画
            Owner.OpacityMask = _appBrush;
            base.Stop();
        }

        private void InitializeOpactiMask()
        {
            _whiteGradientStop = new GradientStop(Colors.White, 0);
            _transparentGradientStop = new GradientStop(Colors.Transparent, 0);
            // StartPoint (0,1) to EndPoint (0,0) runs the gradient from the owner's bottom edge
            // (offset 0) to its top (offset 1), relative to its bounds.
            linearBrush = new LinearGradientBrush
            {
                StartPoint = new Point(0, 1),
                EndPoint = new Point(0, 0),
            };
            linearBrush.GradientStops.Add(_whiteGradientStop);
            linearBrush.GradientStops.Add(_transparentGradientStop);
            
        }


        private void ApplyOpacityMask()
        {
            // In puts the edge at the bottom, so the owner starts fully masked out; Out puts it at
            // the top, so the owner starts fully visible.
            if (Effect == AnimationEffect.In)
            {
                _whiteGradientStop.Offset = 0;
                _transparentGradientStop.Offset = 0;
            }
            else
            {
                _whiteGradientStop.Offset = 1;
                _transparentGradientStop.Offset = 1;
            }
            // The owner's mask is saved before being replaced, so Stop can put it back.
            _appBrush = Owner.OpacityMask;
            Owner.OpacityMask = linearBrush;
        }
    }
}
