/*
 * Base for adorner-drawn animations that use a ParticleEngine. Each instance creates its own
 * engine. Begin asks the derived class to initialise the engine before the inherited Begin
 * attaches the adorner, starts the timer and plays audio.
 */
using System.Windows;
using Sytazo.Paint.Effects.Particles;

namespace Sytazo.Paint.Effects.Animations
{
    /// <summary>
    /// 表示一个实现了特效的动画
    /// </summary>
    public abstract class ParticleAnimation : AttachedAnimation
    {
        #region 当特效引擎初始化时

        /// <summary>
        /// 当特效引擎初始化时
        /// </summary>
        protected abstract void InitializeParticleEngine();

        #endregion

        #region 特效引擎

        /// <summary>
        /// 获取特效引擎
        /// </summary>
        protected ParticleEngine ParticleEngine { get; }

        #endregion

        #region ParticleAnimation()
        
        /// <summary>
        /// 初始化类<see cref="ParticleAnimation"/>的新实例。
        /// </summary>
        internal ParticleAnimation()
        {
            // Every constructor creates the engine, so it is never null once construction ends.
            this.ParticleEngine = new ParticleEngine();
        }

        #endregion

        #region ParticleAnimation(FrameworkElement owner)

        /// <summary>
        /// 初始化类<see cref="ParticleAnimation"/>的新实例。
        /// </summary>
        /// <param name="owner">此动画的所有者</param>
        protected ParticleAnimation(FrameworkElement owner) : base(owner)
        {
            this.ParticleEngine = new ParticleEngine();
        }

        #endregion

        #region 开始

        /// <summary>
        /// 开始播放动画
        /// </summary>
        public override void Begin()
        {
            // The engine is set up first, so particles exist by the first timer tick and the first
            // OnRendering call.
            this.InitializeParticleEngine();
            base.Begin();
        }

        #endregion
    }
}
