using Sytazo.Windows.TextEditorPlus;

namespace Sytazo.Paint.Framework.Controls.Texts
{
    /// <summary>
    /// The text editor that elements on a slide host.
    /// </summary>
    public class PaintTextEditor : TextEditor
    {
        public PaintTextEditor()
        {
        }

        public PaintTextEditor(bool isEditable) : base(isEditable)
        {
        }
    }
}
