/*
 * Handler signature for routed hyperlink events, carrying a HyperlinkRoutedEventArgs.
 */
using System;

namespace Sytazo.Windows.TextEditorPlus.Utils
{
    [Serializable]
    public delegate void HyperlinkRoutedEventHandler(object sender, HyperlinkRoutedEventArgs routedEventArgs);
}
