/*
 * A property attached to a text run; Clone lets collections copy it deeply.
 */
namespace Sytazo.Windows.TextEditorPlus.Document.AttachedProperty
{
    public interface IAttachedRunProperty
    {
        IAttachedRunProperty Clone();
    }
}
