using System.Runtime.InteropServices;

namespace Sytazo.Windows.Notifications
{
    /// <summary>
    /// 包含默认对话框按钮的 <see cref="ContentDialog.PrimaryButtonClick" />
    /// 和 <see cref="ContentDialog.SecondaryButtonClick" /> 事件的有关信息。
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Unicode)]
    public sealed class ContentDialogButtonClickEventArgs
    {
        /// <summary>
        /// 获取或设置用于指示事件是否可取消的值。
        /// </summary>
        public bool Cancel { get; set; }

        /// <summary>
        /// 获取一个值，该值可延迟对话框按钮的响应，使其异步执行。
        /// </summary>
        /// <returns>对象，可延迟响应按钮单击请求的处理。</returns>
        public ContentDialogButtonClickDeferral GetDeferral()
        {
            // Each call returns a new deferral with no state, so the caller gets no hook here that
            // waits for or reports completion.
            return new();
        }
    }
}
