using System.Runtime.InteropServices;

namespace Sytazo.Windows.Notifications
{
    /// <summary>
    /// 允许用户选择一个文件夹的类。
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Unicode)]
    public class FolderDialog
    {
        /// <summary>
        /// 获取或设置对话框返回的选定文件夹。
        /// </summary>
        /// <value>对话框返回的选定文件夹。</value>
        public string SelectedPath { get; set; }

        /// <summary>
        /// 获取或设置文件夹对话框中显示的说明。
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 获取或设置附加的数据。
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// 构造 <see cref="FolderDialog" /> 类的新实例。
        /// </summary>
        public FolderDialog()
        {

        }
    }
}
