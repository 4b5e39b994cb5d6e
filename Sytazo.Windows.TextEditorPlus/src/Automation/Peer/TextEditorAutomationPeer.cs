/*
 * Exposes TextEditor to UI Automation as an Edit control, with class name "TextEditor" and the
 * editor's full text as its accessible name.
 */
using System;
using System.Windows.Automation.Peers;

namespace Sytazo.Windows.TextEditorPlus.Automation.Peer
{
    /// <summary>
    /// TextEditor 的自动化对等项
    /// </summary>
    internal class TextEditorAutomationPeer : FrameworkElementAutomationPeer
    {
        public TextEditorAutomationPeer(TextEditor textEditor) : base(textEditor)
        {
        }

        protected override string GetClassNameCore()
        {
            return "TextEditor";
        }

        protected override string GetNameCore()
        {
            // Reading Text can throw, as the inline comment about overflow warns. Any exception
            // falls back to the base name, so automation clients still get a value.
            try
            {
                // 如果溢出则不能处理
                return ((TextEditor)Owner).Text;
            }
            catch (Exception)
            {
                return base.GetNameCore();
            }
        }

        protected override AutomationControlType GetAutomationControlTypeCore() =>
            AutomationControlType.Edit;
    }
}
