namespace Sytazo.Paint.Effects.Particles
{
    /// <summary>
    /// 施加在粒子上的作用力基类。
    /// </summary>
    public abstract class Force
    {
        /// <summary>
        /// 初始化 Sytazo.Paint.Effects.Particles.Force 类的新实例。
        /// </summary>
        protected Force(){}
    }
}
