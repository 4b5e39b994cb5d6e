/*
 * Draws a burst of particles from one ring emitter, each particle drawn as an ellipse with its own
 * color and opacity. The emitter is rebuilt on every Begin through InitializeParticleEngine. Each
 * render steps the engine and draws all active particles around the middle of the drawing area.
 */
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Animation.Effects.Particles;

namespace Sytazo.Paint.Animation.Effects.Animations
{
    /// <summary>
    /// 爆炸动画。
    /// </summary>
    public class ExplosionAnimation : ParticleAnimation
    {
        internal ExplosionAnimation()
        {
        }

        public ExplosionAnimation(FrameworkElement owner) : base(owner)
        {
        }

        /// <summary>
        /// One brush reused for every particle; it is also set as the emitter's ColorBrush.
        /// </summary>
        readonly SolidColorBrush m_drawBrush = new SolidColorBrush(Colors.Red);
        protected override void OnRendering(DrawingContext drawingContext, Size size)
        {
            ParticleEngine.Update(0);

            //粒子绘制中心
            Point center = new Point(size.Width / 2, size.Height / 2);

            foreach (var emitter in ParticleEngine.Emitters)
            {
                foreach (var particle in emitter.ActiveParticles)
                {
                    m_drawBrush.Color = particle.ColorBrush.Color;
                    m_drawBrush.Opacity = particle.Opacity;
                    Point position = particle.Position;
                    // Particle positions are relative to the center, so in a 200 × 100 area a
                    // particle at (−10, 5) is drawn at (90, 55).
                    position.Offset(center.X, center.Y);
                    // The brush is cloned for each ellipse, so changing it for the next particle
                    // does not recolor ellipses already recorded. DrawEllipse takes radii, so a 3
                    // × 3 particle is drawn 6 pixels across.
                    drawingContext.DrawEllipse(m_drawBrush.CloneCurrentValue(), null, position, particle.Size.Width, particle.Size.Height);
                }
            }
        }

        protected override void InitializeParticleEngine()
        {
            CircleEmitter circleEmitter = new CircleEmitter(50, CircleType.Ring)
            {
                //粒子数量
                MaxParticleCount = 500,
                //到达水平填满方向动画时间
                LifeSpan = Duration.TotalMilliseconds, LifeSpanTolerance = Duration.TotalMilliseconds,
                //设置方向及值域
                Velocity = new Vector(-2, -2),
                VelocityTolerance = new Vector(10, -10),
                //设置大小及值域
                Size = new Size(3, 3),
                //材料颜色
                ColorBrush = m_drawBrush
            };
            circleEmitter.Modifiers.Add(new OpacityModifier() {});
            circleEmitter.Modifiers.Add(new ColorModifier(new SolidColorBrush(Colors.Orange), new SolidColorBrush(Colors.Red) {}));
            // Clearing first keeps exactly one emitter when Begin runs again.
            ParticleEngine.Emitters.Clear();
            ParticleEngine.Emitters.Add(circleEmitter);
            ParticleEngine.Initialize();
        }
    }
}
