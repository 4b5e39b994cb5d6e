/*
 * English (en-US) strings for the editor's copy, cut, paste and hyperlink commands, under the same
 * "Lang.TextEditor.*" keys the other language packs use.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Sytazo.Windows.TextEditorPlus.Culture
{
    internal class EnUSLanguage : TextLanguage
    {
        public EnUSLanguage() : base(new CultureInfo("en-US"))
        {
        }

        protected override Dictionary<string, string> Read()
        {
            // A new dictionary is built on each call, but TextLanguage.Language caches the first
            // one, so in practice it runs once per instance.
            return new Dictionary<string, string>
            {
                { "Lang.TextEditor.Copy", "Copy" },
                { "Lang.TextEditor.Cut", "Cut" },
                { "Lang.TextEditor.Paste", "Paste" },
                { "Lang.TextEditor.AddHyperlink", "Add Hyperlink" },
                { "Lang.TextEditor.EditHyperlink", "Edit Hyperlink" },
                { "Lang.TextEditor.OpenHyperlink", "Open Hyperlink" },
                { "Lang.TextEditor.RemoveHyperlink", "Remove Hyperlink" },
            };
        }
    }
}
