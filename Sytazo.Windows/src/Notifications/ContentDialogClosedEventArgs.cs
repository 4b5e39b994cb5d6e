using System.Runtime.InteropServices;

namespace Sytazo.Windows.Notifications
{
    /// <summary>
    /// 包含有关 <see cref="ContentDialog.Closed" /> 事件的信息。
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Unicode)]
    public sealed class ContentDialogClosedEventArgs
    {
        /// <summary>
        /// Internal only, so these args are made within this library, and Result stays fixed after
        /// the dialog has closed.
        /// </summary>
        internal ContentDialogClosedEventArgs(ContentDialogResult result)
        {
            // Result is read-only, so a Closed handler can see how the dialog was closed but can't
            // change it.
            Result = result;
        }

        /// <summary>
        /// 获取一个值，该值指示用户如何关闭 <see cref="ContentDialog" />。
        /// </summary>
        /// <returns>用户如何关闭对话框。</returns>
        public ContentDialogResult Result { get; }
    }
}
