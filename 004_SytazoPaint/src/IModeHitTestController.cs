namespace Sytazo.Paint
{
    public interface IModeHitTestController
    {
        /// <summary>
        /// 恢复碰撞检测
        /// </summary>
        void Restore();
        /// <summary>
        /// 禁用碰撞检测
        /// </summary>
        void Disable();
    }
}
