/*
 * Copies a Freezable only while it can still change: null and frozen values come back as the same
 * instance, and anything else is cloned.
 */
using System.Windows;

namespace Sytazo.Windows.TextEditorPlus.Utils
{
    /// <summary>
    /// 拷贝可变的属性值，冻结的值可以共享，不用拷贝
    /// </summary>
    internal static class PropertyCloningTool
    {
        internal static T Clone<T>(T value) where T : Freezable
        {
            if (value == null || value.IsFrozen)
            {
                return value;
            }

            return (T) value.Clone();
        }
    }
}
