using System.Windows;

namespace Sytazo.Windows.TextEditorPlus.Utils
{
    /// <summary>
    /// 抬起超链接事件参数
    /// </summary>
    public class HyperlinkRoutedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// The address is set only in the constructor. Handlers can read it but cannot change it.
        /// </summary>
        private readonly string _hyperlink;

        /// <summary>
        /// 超链接地址
        /// </summary>
        public string Hyperlink => _hyperlink;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="hyperlink">超链接地址</param>
        /// <param name="e">路由事件</param>
        public HyperlinkRoutedEventArgs(string hyperlink, RoutedEvent e) : base(e)
        {
            _hyperlink = hyperlink;
        }
    }
}
