using System;

namespace Sytazo.Windows.TextEditorPlus.Utils
{
    /// <summary>
    /// 内部使用的超链接事件
    /// </summary>
    [Serializable]
    internal delegate void InternalHyperlinkHandler(object sender, InternalHyperlinkEventArgs eventArgs);
}
