/*
 * Exposes one read-only Rect giving an object's bounds after its transform.
 */
using System.Windows;

namespace Sytazo.Paint.Framework
{
    public interface ITransformedBounds
    {
        //
        // 摘要:
        //  获取经过变换以后的边界。
        //
        // 返回结果:
        //   经过变换以后的边界。
        Rect TransformedBounds { get; }
    }
}
