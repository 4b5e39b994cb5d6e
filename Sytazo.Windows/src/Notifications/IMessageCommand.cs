using System.Windows.Input;

namespace Sytazo.Windows.Notifications
{
    /// <summary>
    /// 消息弹窗按钮命令回调
    /// </summary>
    public interface IMessageCommand : ICommand
    {
        /// <summary>
        /// 弹窗按钮显示的文字
        /// </summary>
        string Label { set; get; }

        /// <summary>
        /// 弹窗返回的结果
        /// </summary>
        MessageResult Result { set; get; }
    }
}
