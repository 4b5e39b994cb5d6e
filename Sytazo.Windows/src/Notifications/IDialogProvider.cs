using System.Threading.Tasks;

namespace Sytazo.Windows.Notifications
{
    /// <summary>
    /// 弹窗显示器接口
    /// </summary>
    public interface IDialogProvider
    {
        /// <summary>
        /// [文本]显示弹窗，非阻塞调用
        /// </summary>
        /// <param name="text">文本</param>
        Task<IMessageCommand> ShowAsync(string text);

        /// <summary>
        /// [文本]显示弹窗，非阻塞调用，请使用 ShowAsync 替代
        /// </summary>
        /// <param name="text">文本</param>
        [System.Obsolete("请使用 ShowAsync 替代。")]
        IMessageCommand Show(string text);

        /// <summary>
        /// [文本和标题]显示弹窗，非阻塞调用
        /// </summary>
        /// <param name="text">文本</param>
        /// <param name="title">标题</param>
        Task<IMessageCommand> ShowAsync(string text, string title);

        /// <summary>
        /// [文本和标题]显示弹窗，非阻塞调用，请使用 ShowAsync 替代
        /// </summary>
        /// <param name="text">文本</param>
        /// <param name="title">标题</param>
        [System.Obsolete("请使用 ShowAsync 替代。")]
        IMessageCommand Show(string text, string title);

        /// <summary>
        /// [自定义弹窗]显示弹窗，非阻塞调用
        /// </summary>
        /// <param name="md">自定义弹窗使用的元素</param>
        Task<IMessageCommand> ShowAsync(MessageDialog md);

        /// <summary>
        /// [自定义弹窗]显示弹窗，非阻塞调用，请使用 ShowAsync 替代
        /// </summary>
        /// <param name="md">自定义弹窗使用的元素</param>
        [System.Obsolete("请使用 ShowAsync 替代。")]
        IMessageCommand Show(MessageDialog md);

        /// <summary>
        /// [仅2S自动关闭的提示]显示提示，非阻塞调用
        /// </summary>
        void ShowInfo(string info);

        /// <summary>
        /// 文件类型弹窗，阻塞调用
        /// </summary>
        MessageResult ShowFileDialog(FileDialog fd);

        /// <summary>
        /// [目录类型弹窗]显示弹窗，阻塞调用
        /// </summary>
        /// <param name="properties">弹窗属性</param>
        /// <returns>返回 message.Result</returns>
        MessageResult ShowFolderDialog(FolderDialog properties);

        /// <summary>
        /// 加载等待弹窗，具体用法查看 LoadingIndicator
        /// </summary>
        /// <param name="message">展示的内容</param>
        /// <param name="autoCloseSeconds">弹窗自动关闭时间（单位：秒）</param>
        void ShowLoadingDialog(string message, int autoCloseSeconds = 3600);

        /// <summary>
        /// 关闭加载等待弹窗
        /// </summary>
        void CloseLoadingDialog();
    }

    /// <summary>
    /// 文件弹窗类型
    /// </summary>
    public enum FileDialogType
    {
        /// <summary>
        /// 打开文件
        /// </summary>
        OpenFile = 0x00,
        /// <summary>
        /// 保存文件
        /// </summary>
        SaveFile
    }
}
