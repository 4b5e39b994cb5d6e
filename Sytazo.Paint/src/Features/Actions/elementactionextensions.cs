/*
 * Exposes an element's clone permission as a pair of extension methods that read and write the
 * CanClone flag on the object returned by GetActionExtension, so both calls share the same
 * per-element state.
 */
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Features.Actions;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features.Actions;

public static class ElementActionExtensions
{
    /// <summary>
    /// 获取元素是否可以被克隆
    /// </summary>
    /// <param name="element"></param>
    /// <returns></returns>
    public static bool GetCanClone([NotNull] this Element element)
    {
        return element.GetActionExtension().CanClone;
    }

    /// <summary>
    /// 设置元素是否可以克隆
    /// </summary>
    /// <param name="element"></param>
    /// <param name="value"></param>
    public static void SetCanClone([NotNull] this Element element, bool value)
    {
        element.GetActionExtension().CanClone = value;
    }
}
