/*
 * Simplified Chinese strings under the culture "zh-CHS", with the same seven keys as the English
 * pack.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Sytazo.Windows.TextEditorPlus.Culture
{
    internal class ZhCHSLanguage : TextLanguage
    {
        /// <summary>
        /// LanguageSource.Read compares against this culture's Name, so lookups must use a culture
        /// whose Name matches.
        /// </summary>
        public ZhCHSLanguage() : base(new CultureInfo("zh-CHS"))
        {
        }

        protected override Dictionary<string, string> Read()
        {
            return new Dictionary<string, string>
            {
                { "Lang.TextEditor.Copy", "复制" },
                { "Lang.TextEditor.Cut", "剪切" },
                { "Lang.TextEditor.Paste", "粘贴" },
                { "Lang.TextEditor.AddHyperlink", "添加超链接" },
                { "Lang.TextEditor.EditHyperlink", "编辑超链接" },
                { "Lang.TextEditor.OpenHyperlink", "打开超链接" },
                { "Lang.TextEditor.RemoveHyperlink", "取消超链接" },
            };
        }
    }
}
