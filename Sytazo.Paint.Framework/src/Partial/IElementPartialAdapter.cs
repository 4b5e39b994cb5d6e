/*
 * The non-generic base exposes the handled element Type, so adapters for different element types
 * can share one type.
 */
using Sytazo.Diagnostics.Annotations;
using System;

namespace Sytazo.Paint.Framework.Partial
{
    /// <summary>
    /// 提供元素片段适配器，以非侵入的方式支持元素片段来显示。
    /// </summary>
    public interface IElementPartialAdapter
    {
        Type ElementType { get; }
    }
    /// <summary>
    /// Contravariant in T, so an adapter for Element also serves any derived element type.
    /// </summary>
    public interface IElementPartialAdapter<in T> : IElementPartialAdapter where T : Element
    {
        [NotNull]
        ElementPartialData GetPartCollection(T element);
    }
}
