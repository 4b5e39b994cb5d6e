using System.Runtime.InteropServices;

namespace Sytazo.Windows.Notifications
{
    /// <summary>
    /// 包含异步延迟单击默认对话框按钮时请求的有关事件信息的对象。
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Unicode)]
    public sealed class ContentDialogButtonClickDeferral
    {
    }
}
