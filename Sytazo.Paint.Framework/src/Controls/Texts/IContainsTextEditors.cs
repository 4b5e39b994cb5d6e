/*
 * Offers a single lookup that returns the contained PaintTextEditor instances as a mutable List,
 * unlike the read-only, non-null lists of IPaintTextEditors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Sytazo.Paint.Framework.Controls.Texts
{
    /// <summary>
    /// 发现一些小伙伴对这个接口的理解和实现五花八门，导致新业务依赖于此接口时获取到的可能不是正确的结果，因此我们决定更换为 <see cref="IPaintTextEditors"/> 接口。
    /// </summary>
    [Obsolete("发现一些小伙伴对这个接口的理解和实现五花八门，导致新业务依赖于此接口时获取到的可能不是正确的结果，因此我们决定更换为 IPaintTextEditors 接口。", false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IContainsTextEditors
    {
        List<PaintTextEditor> GetContainsTextEditors();
    }
}
