/*
 * Base for particle effects. Each instance owns one ParticleEngine for its lifetime, and every
 * Begin first has the subclass configure that engine through InitializeParticleEngine, then starts
 * playback.
 */
using System.Windows;
using Sytazo.Paint.Animation.Effects.Particles;
namespace Sytazo.Paint.Animation.Effects.Animations
{
    /// <summary>
    /// 粒子动画，提供粒子动效的基类。
    /// </summary>
    public abstract class ParticleAnimation : AttachedAnimation
    {
        private readonly ParticleEngine particleEngine;
        protected ParticleEngine ParticleEngine => particleEngine;

        internal ParticleAnimation()
        {
            particleEngine = new ParticleEngine();
        }

        protected ParticleAnimation(FrameworkElement owner) : base(owner)
        {
            particleEngine = new ParticleEngine();
        }

        protected abstract void InitializeParticleEngine();

        public override void Begin()
        {
            // Runs before base.Begin, so the emitters are set up before playback starts.
            InitializeParticleEngine();
            base.Begin();
        }
    }
}
