/*
 * Moves a WPF object to another Dispatcher by overwriting the private _dispatcher field of
 * DispatcherObject through reflection, so later thread checks use the new dispatcher.
 */
using Sytazo.Windows;
using System;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
namespace Sytazo.Paint
{
    internal static class DispatcherSwitcher
    {
        private static readonly Lazy<FieldInfo> DispatcherFieldInfo = new Lazy<FieldInfo>(() =>
        {
            return typeof(DispatcherObject).GetField("_dispatcher", BindingFlags.NonPublic | BindingFlags.Instance);
        }, LazyThreadSafetyMode.None);
        public static void Switch(DispatcherObject d, Dispatcher dispatcher)
        {
            // An object already on the target dispatcher returns early and skips the reflection
            // lookup.
            if (d.Dispatcher == dispatcher)
            {
                return;
            }
            var field = DispatcherFieldInfo.Value;
            // A null field means the runtime has no such private field, so this throws instead of
            // leaving the old dispatcher.
            if (field == null)
            {
                throw new FieldAccessException();
            }
            field.SetValue(d, dispatcher);
        }
    }
}
