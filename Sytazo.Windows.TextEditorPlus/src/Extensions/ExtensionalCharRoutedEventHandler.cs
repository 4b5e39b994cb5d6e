/*
 * Handler signature for routed events that carry extension-character event data.
 */
using System;

namespace Sytazo.Windows.TextEditorPlus.Extensions
{
    [Serializable]
    public delegate void ExtensionalCharRoutedEventHandler(object sender, ExtensionalCharRoutedEventArgs e);
}
