/*
 * Whether a transform uses no proxy, only a proxy, or a proxy with its body.
 */
namespace Sytazo.Paint
{
    public enum TransformProxyBehavior
    {
        None,
        ProxyOnly,
        ProxyWithBody
    }
}
