namespace Sytazo.Paint.Effects.Particles
{
    /// <summary>
    /// 对粒子或发射器的属性进行更改的修改器的基类。
    /// </summary>
    public abstract class Modifier
    {
        /// <summary>
        /// 在每一帧之前调用此方法。
        /// </summary>
        /// <param name="emitter">当前的发射器。</param>
        /// <param name="time">此帧的时间。</param>
        public virtual void UpdateEmitter(Emitter emitter, double time) {}

        /// <summary>
        /// 在每一帧之前调用此方法。
        /// </summary>
        /// <param name="particle">发射器的当前粒子。</param>
        /// <param name="time">此帧的时间。</param>
        public virtual void UpdateParticle(Particle particle, double time) {}

        /// <summary>
        /// 初始化 Sytazo.Paint.Effects.Particles.Modifier 类的新实例。
        /// </summary>
        protected Modifier(){}
    }
}
