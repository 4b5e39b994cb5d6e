/*
 * Combines the active and contained editor lookups with three read-only flags; DisplayEditable is
 * the only one with no counterpart in ICustomPaintTextEditor.
 */
using System;
using System.ComponentModel;

namespace Sytazo.Paint.Framework.Controls.Texts
{
    /// <summary>
    /// 发现一些小伙伴对这个接口的理解和实现五花八门，导致新业务依赖于此接口时获取到的可能不是正确的结果，因此我们决定更换为 <see cref="ICustomPaintTextEditor"/> 接口。
    /// </summary>
    [Obsolete("发现一些小伙伴对这个接口的理解和实现五花八门，导致新业务依赖于此接口时获取到的可能不是正确的结果，因此我们决定更换为 ICustomPaintTextEditor 接口。", false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface ICustomTextEditor : IActiveTextEditors, IContainsTextEditors
    {
        /// <summary>
        /// Counterpart of IsSupportPropertyFeedback in ICustomPaintTextEditor.
        /// </summary>
        bool PropertyFeedback { get; }
        ///对应自定义展示和ReadOnly
        bool DisplayEditable { get; }
        bool ContextMenuExtendable { get; }
    }
}
