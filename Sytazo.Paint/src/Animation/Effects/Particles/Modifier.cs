namespace Sytazo.Paint.Animation.Effects.Particles
{
    /// <summary>
    /// 修改器（位移之类）
    /// </summary>
    public abstract class Modifier
    {
        /// <summary>
        /// 更新发射器
        /// </summary>
        /// <param name="emitter">发射器</param>
        /// <param name="time">时间</param>
        public virtual void UpdateEmitter(Emitter emitter, double time)
        {
        }

        /// <summary>
        /// 更新微粒
        /// </summary>
        /// <param name="particle">微粒</param>
        /// <param name="time">时间</param>
        public virtual void UpdateParticle(Particle particle, double time)
        {
        }

        /// <summary>
        /// Both hooks default to doing nothing, so a subclass overrides only the one it needs.
        /// UpdateEmitter runs once per frame, before any UpdateParticle call.
        /// </summary>
        protected Modifier()
        {
        }
    }
}
