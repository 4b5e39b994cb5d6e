/*
 * Attribute holding the keyboard modifier keys for a mode class or interface. It is marked
 * obsolete as an error, so applying it stops compilation.
 */
using Sytazo.Diagnostics;
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 指定一个 <see cref="Mode"/> 的键盘修饰建的敏感性。
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
    [Obsolete("通过特性获取的性能太差，请使用 IModeKeyboardSensitive 接口代替", true)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class ModeKeyModifiersSensitiveAttribute : Attribute
    {
        /// <summary>
        /// 获取触发 <see cref="Mode"/> 的键盘修饰建。
        /// </summary>
        public ModifierKeys Modifiers { get; set; }

        /// <summary>
        /// Stores the given modifiers; Modifiers can still be changed later through its public
        /// setter.
        /// </summary>
        public ModeKeyModifiersSensitiveAttribute(ModifierKeys modifiers)
        {
            Modifiers = modifiers;
        }
    }
}
