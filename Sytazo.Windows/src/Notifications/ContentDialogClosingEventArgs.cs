/*
 * Carries the close result and a cancel flag for a dialog's Closing event, and hands out a single
 * closing deferral that belongs to each event instance.
 */
using System.Runtime.InteropServices;

namespace Sytazo.Windows.Notifications
{
    /// <summary>
    /// 包含有关的 <see cref="ContentDialog.Closing" /> 事件的信息。
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Unicode)]
    public sealed class ContentDialogClosingEventArgs
    {
        ContentDialogClosingDeferral _deferral;
        
        internal ContentDialogClosingEventArgs(ContentDialogResult result)
        {
            Result = result;
            // The deferral is built with a null callback, so calling Complete on it runs nothing.
            _deferral = new(null);
        }

        /// <summary>
        /// 获取或设置用于指示事件是否可取消的值。
        /// </summary>
        public bool Cancel { get; set; }

        /// <summary>
        /// 获取一个值，该值指示用户如何关闭 <see cref="ContentDialog" />。
        /// </summary>
        /// <returns>用户如何关闭</returns>
        public ContentDialogResult Result { get; }

        /// <summary>
        /// 获取一个值，该值可延迟关闭作异步执行。
        /// </summary>
        /// <returns>外部关闭请求的处理。</returns>
        public ContentDialogClosingDeferral GetDeferral()
        {
            // Every call returns the same deferral object created in the constructor.
            return _deferral;
        }
    }
}
