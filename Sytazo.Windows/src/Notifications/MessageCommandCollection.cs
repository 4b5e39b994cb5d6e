using System.Collections.ObjectModel;
using System.Runtime.InteropServices;

namespace Sytazo.Windows.Notifications
{
    /// <summary>
    /// 表示一组用于消息指令的集合。
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Unicode)]
    public sealed class MessageCommandCollection : Collection<IMessageCommand>
    {
        /// <summary>
        /// 允许集合是/否/取消。
        /// </summary>
        public static readonly MessageCommandCollection YesNoCancel = new()
        {
            new MessageCommand(MessageResult.Positive) { IsDefault = true },
            new MessageCommand(MessageResult.Negative),
            new MessageCommand(MessageResult.Canceled) { IsCancel = true },
        };

        /// <summary>
        /// 允许集合是/否。
        /// </summary>
        public static readonly MessageCommandCollection YesNo = new()
        {
            new MessageCommand(MessageResult.Positive) { IsDefault = true },
            new MessageCommand(MessageResult.Negative) { IsCancel = true },
        };

        /// <summary>
        /// 允许集合确定/取消。
        /// </summary>
        public static readonly MessageCommandCollection OkCancel = new()
        {
            new MessageCommand(MessageResult.Positive) { IsDefault = true },
            new MessageCommand(MessageResult.Canceled) { IsCancel = true },
        };


        /// <summary>
        /// 确定。
        /// </summary>
        public static readonly MessageCommandCollection Ok = new()
        {
            new MessageCommand(MessageResult.Positive) { IsDefault = true, IsCancel = true },
        };

        /// <summary>
        /// 只通知，不提供交互选项
        /// </summary>
        public static MessageCommandCollection NotifyOnly = new();
    }
}
