/*
 * Traditional Chinese strings under the culture "zh-CHT", with the same seven keys as the English
 * pack.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Sytazo.Windows.TextEditorPlus.Culture
{
    internal class ZhCHTLanguage : TextLanguage
    {
        /// <summary>
        /// LanguageSource.Read compares against this culture's Name, so lookups must use a culture
        /// whose Name matches.
        /// </summary>
        public ZhCHTLanguage() : base(new CultureInfo("zh-CHT"))
        {
        }

        protected override Dictionary<string, string> Read()
        {
            return new Dictionary<string, string>
            {
                { "Lang.TextEditor.Copy", "複製" },
                { "Lang.TextEditor.Cut", "剪切" },
                { "Lang.TextEditor.Paste", "粘貼" },
                { "Lang.TextEditor.AddHyperlink", "添加超鏈接" },
                { "Lang.TextEditor.EditHyperlink", "編輯超鏈接" },
                { "Lang.TextEditor.OpenHyperlink", "打開超鏈接" },
                { "Lang.TextEditor.RemoveHyperlink", "取消超鏈接" },
            };
        }
    }
}
