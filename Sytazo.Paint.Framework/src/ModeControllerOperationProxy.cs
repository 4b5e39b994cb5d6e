namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// <c>ModeController</c> 的操作代理，只有代理具有操作权限。
    /// </summary>
    public class ModeControllerOperationProxy
    {
        /// <summary>
        /// The proxy stores only the mode it wraps. Each setter writes straight through to that
        /// mode, so the mode's own setters are never called directly by outside code.
        /// </summary>
        private readonly Mode _mode;

        /// <summary>
        /// 初始化 <c>ModeControllerOperationProxy</c> 的新实例。
        /// </summary>
        /// <param name="mode">被代理的 <see cref="Mode"/>。</param>
        public ModeControllerOperationProxy(Mode mode)
        {
            _mode = mode;
        }

        /// <summary>
        /// 设置所属页面。
        /// </summary>
        /// <param name="slide">所属页面。</param>
        public void SetCurrentSlide(Slide slide)
        {
            // Sets the slide that later switch-on logic reads. OneTimeMode, for example,
            // dereferences CurrentSlide when it switches on, so set this before switching on.
            _mode.CurrentSlide = slide;
        }

        /// <summary>
        /// 设置设备碰撞测试控制器。
        /// </summary>
        /// <param name="hitTestController">设备碰撞测试控制器。</param>
        public void SetHitTestController(IModeHitTestController hitTestController)
        {
            _mode.HitTestController = hitTestController;
        }
    }
}
