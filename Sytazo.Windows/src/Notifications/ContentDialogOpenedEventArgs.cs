using System.Runtime.InteropServices;

namespace Sytazo.Windows.Notifications
{
    /// <summary>
    /// 包含有关 <see cref="ContentDialog.Opened" /> 事件的信息。
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Unicode)]
    public sealed class ContentDialogOpenedEventArgs
    {
    }
}
