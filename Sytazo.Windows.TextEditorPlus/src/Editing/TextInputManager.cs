/*
 * Turns WPF text input into document edits through DocumentManager.EditChar. Empty text, escape,
 * backspace and U+FE0F are ignored. When surrogate input arrives as a single character with
 * nothing pending, it is held in _tempText until the next surrogate input arrives, and the two are
 * sent together.
 */
using System;
using System.Windows.Input;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Utils;

namespace Sytazo.Windows.TextEditorPlus.Editing
{
    internal class TextInputManager
    {
        private readonly DocumentManager documentManager;
        /// <summary>
        /// Holds at most one pending surrogate half between calls; an empty string means nothing is
        /// pending.
        /// </summary>
        private string _tempText = string.Empty;

        public TextInputManager(DocumentManager documentManager)
        {
            this.documentManager = documentManager;
        }


        public void PerformTextInput(TextCompositionEventArgs e)
        {
            if (e == null)
                throw new ArgumentNullException("e");

            if (e.Handled || string.IsNullOrEmpty(e.Text) || (e.Text == "\u001B") || (e.Text == "\b") ||
                e.Text == "\uFE0F")
            {
                return;
            }

            if (RegexPatterns.Utf16SurrogatesPattern.ContainInRange(e.Text))
            {
                // For example, a lone high surrogate is buffered here; the next event with its low
                // surrogate is appended, and the two-character string is edited as one character.
                // A complete pair arriving in one event goes straight through.
                if (string.IsNullOrEmpty(_tempText) && e.Text.Length == 1)
                {
                    _tempText += e.Text;
                    return;
                }

                _tempText += e.Text;
                DocumentManager.EditChar(_tempText);
                _tempText = string.Empty;
            }
            else
            {
                // Non-surrogate input drops any pending half before the edit.
                _tempText = string.Empty;
                DocumentManager.EditChar(e.Text);
            }
        }


        private DocumentManager DocumentManager => documentManager;
    }
}
