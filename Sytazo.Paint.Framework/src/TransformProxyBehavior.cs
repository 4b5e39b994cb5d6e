namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 变换代理行为。
    /// </summary>
    public enum TransformProxyBehavior
    {
        /// <summary>
        /// 不支持代理变换。
        /// </summary>
        None = 0,

        /// <summary>
        /// 只支持代理变换。
        /// </summary>
        ProxyOnly,

        /// <summary>
        /// 既支持代理变换也支持元素本身对变换的响应。
        /// </summary>
        ProxyWithBody,
    }
}
