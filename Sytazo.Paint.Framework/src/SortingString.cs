/*
 * A string wrapper that sorts with the numbers in its text taken into account. CompareTo first
 * lets NumberStringComparer decide on embedded numbers. When that finds no difference, it uses the
 * Windows zh-CN collation through CompareStringEx if the current culture is zh-CN, and otherwise
 * culture-sensitive string.Compare. Subclasses can override GetContent to compare a transformed
 * form of Content.
 */
using Sytazo.Diagnostics.Annotations;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 以字符串内容提供兼容数字排序的功能
    /// </summary>
    public class SortingString : INotifyPropertyChanged, IComparable, IComparable<SortingString>
    {
        public SortingString(string content)
        {
            Content = content;
        }

        // 兼容数字的排序方式
        [DllImport("Kernel32.dll", ExactSpelling = true, CharSet = CharSet.Unicode)]
        static extern int CompareStringEx(
        [In] string lpLocaleName,
        [In] uint dwCmpFlags,
        [In] string lpString1,
        [In] int cchCount1,
        [In] string lpString2,
        [In] int cchCount2,
        [In] IntPtr lpVersionInformation,
        [In] IntPtr lpReserved,
        [In] IntPtr lParam
        );

        private string _content;

        public string Content { get => _content; set => _content = value; }

        public override string ToString()
        {
            return Content;
        }

        #region ImplementationOfIComparable
        public int CompareTo(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return 0;
            }
            if (obj is null)
            {
                return 1;
            }
            // The cast throws InvalidCastException for an object that is not a SortingString.
            return CompareTo((SortingString)obj);
        }
        #endregion

        #region ImplementationOfIComAprable
        public int CompareTo(SortingString other)
        {
            if (ReferenceEquals(this, other))
            {
                return 0;
            }
            if (other is null)
            {
                return 1;
            }
            var content = GetContent(Content);
            var otherContent = GetContent(other.Content);
            // Example: "item9" and "item10" are ordered here by 9 < 10, before any text
            // comparison.
            var result = NumberStringComparer.CompareNumber(content, otherContent);
            if (result != 0)
            {
                return result;
            }
            try
            {
                const string lang = "zh-CN";
                // CompareStringEx returns 1, 2 or 3 for less, equal or greater, so subtracting 2
                // gives -1, 0 or 1. Its failure result 0 becomes -2, which is still negative.
                if (System.Globalization.CultureInfo.CurrentCulture.CompareInfo.Name == lang)
                {
                    // 采用系统的中文排序方法
                    return CompareStringEx(
                        lang,
                        0,
                        content,
                        content.Length,
                        otherContent,
                        otherContent.Length,
                        IntPtr.Zero,
                        IntPtr.Zero,
                        IntPtr.Zero) - 2;
                }
            }
            catch { }
            // Reached when the culture is not zh-CN, or when the native call threw, because the
            // empty catch swallows any exception from it.
            return string.Compare(content, otherContent, StringComparison.CurrentCulture);
        }
        #endregion

        /// <summary>
        /// Returns the content unchanged unless a subclass overrides it.
        /// </summary>
        protected virtual string GetContent(string content) => content;

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
            => this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        #endregion
    }
}
