namespace Sytazo.Paint.Effect.ParticleSystem
{
    /// <summary>
    /// 圆的样式
    /// </summary>
    public enum CircleType
    {
        /// <summary>
        /// 环
        /// </summary>
        Ring,
        /// <summary>
        /// 放射状
        /// </summary>
        RadialSpread,
        /// <summary>
        /// 中心朝内
        /// </summary>
        CentralInward
    }
}
