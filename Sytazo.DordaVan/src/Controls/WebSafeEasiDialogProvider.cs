/*
 * Implements IDialogProvider by forwarding to an EasiDialogProvider it creates itself, except in
 * the three ShowAsync overloads. When the IWebPageJudge reports a web page is showing, those
 * overloads open an EasiMessageBoxWindow through EasiMessageBoxWindowHelper instead. The judge is
 * asked on every call, so one instance switches paths as the page state changes. The obsolete
 * synchronous Show overloads and the info, file, folder and loading dialogs go to the inner
 * provider whatever the page state.
 */
namespace Sytazo.DordaVan.Controls
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Threading;
    using Sytazo.Windows.Notifications;

    /// <summary>
    /// 对话框提供器继承类，用于兼容浏览器状态下的情形
    /// </summary>
    public class WebSafeEasiDialogProvider : IDialogProvider
    {
        #region Properties

        /// <summary>
        /// Must not be null, since each ShowAsync overload reads it without a check.
        /// </summary>
        private IWebPageJudge WebPageJudge { get; }

        private EasiDialogProvider EasiDialogProvider { get; }

        #endregion

        #region 构造函数

        /// <summary>
        /// 使用指定的网页判断器初始化 <see cref="WebSafeEasiDialogProvider"/> 类的新实例。
        /// </summary>
        public WebSafeEasiDialogProvider(IWebPageJudge webPageJudge)
        {
            WebPageJudge = webPageJudge;
            EasiDialogProvider = new EasiDialogProvider();
        }

        #endregion

        #region 显示消息

        /// <summary>
        /// 显示一个消息框。
        /// </summary>
        /// <param name="text">消息内容</param>
        /// <returns><see cref="IMessageCommand"/></returns>
        public Task<IMessageCommand> ShowAsync(string text)
        {
            if (WebPageJudge.IsShowingWebPage)
            {
                // The message box gets an empty title and a single OK-labeled Positive command,
                // owned by the main window rather than the active one.
                return EasiMessageBoxWindowHelper.ShowMessage(text, string.Empty);
            }

            return EasiDialogProvider.ShowAsync(text);
        }

        /// <inheritdoc />
        [Obsolete("使用 " + nameof(ShowAsync) + " 替代。")]
        public IMessageCommand Show(string text)
        {
            // The synchronous path ignores the web page state.
            return EasiDialogProvider.Show(text);
        }

        /// <summary>
        /// 显示一个消息框。
        /// </summary>
        /// <param name="text">消息内容</param>
        /// <param name="title">消息标题</param>
        /// <returns></returns>
        public Task<IMessageCommand> ShowAsync(string text, string title)
        {
            if (WebPageJudge.IsShowingWebPage)
            {
                // The owner here is still Application.Current.MainWindow, as in the untitled
                // overload.
                return EasiMessageBoxWindowHelper.ShowMessage(text, title);
            }

            return EasiDialogProvider.ShowAsync(text, title);
        }

        /// <inheritdoc />
        [Obsolete("使用 " + nameof(ShowAsync) + " 替代。")]
        public IMessageCommand Show(string text, string title)
        {
            return EasiDialogProvider.Show(text, title);
        }

        /// <summary>
        /// 显示一个消息框。
        /// </summary>
        /// <param name="md">消息框配置</param>
        /// <returns><see cref="IMessageCommand"/></returns>
        public Task<IMessageCommand> ShowAsync(MessageDialog md)
        {
            if (WebPageJudge.IsShowingWebPage)
            {
                // Here the owner is the active window found by GetOwnerWindow, which replaces the
                // md.OwnerWindow that the window's constructor applied.
                return EasiMessageBoxWindowHelper.ShowMessageDialog(md, GetOwnerWindow());
            }

            return EasiDialogProvider.ShowAsync(md);
        }

        /// <inheritdoc />
        [Obsolete("使用 " + nameof(ShowAsync) + " 替代。")]
        public IMessageCommand Show(MessageDialog md)
        {
            return EasiDialogProvider.Show(md);
        }

        /// <summary>
        /// 显示一个 Info 消息框。
        /// </summary>
        /// <param name="info">消息内容</param>
        public void ShowInfo(string info)
        {
            EasiDialogProvider.ShowInfo(info);
        }

        /// <summary>
        /// 打开一个文件对话框。
        /// </summary>
        public MessageResult ShowFileDialog(FileDialog fd)
        {
            return EasiDialogProvider.ShowFileDialog(fd);
        }

        /// <summary>
        /// 打开一个文件夹对话框。
        /// </summary>
        public MessageResult ShowFolderDialog(FolderDialog properties)
        {
            return EasiDialogProvider.ShowFolderDialog(properties);
        }

        public void ShowLoadingDialog(string message, int autoCloseSeconds = 3600)
        {
            EasiDialogProvider.ShowLoadingDialog(message, autoCloseSeconds);
        }

        public void CloseLoadingDialog()
        {
            EasiDialogProvider.CloseLoadingDialog();
        }

        /// <summary>
        /// Returns the first active window, or the main window if none is active, but only when
        /// called on the application's dispatcher thread. WPF lets Application.Windows be read only
        /// from that thread, so any other thread gets null and the message box opens without an
        /// owner.
        /// </summary>
        private Window GetOwnerWindow()
        {
            if (Application.Current.Dispatcher == Dispatcher.CurrentDispatcher)
            {
                return Application.Current.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive) ?? Application.Current.MainWindow;
            }

            return null;
        }
        #endregion
    }
}
