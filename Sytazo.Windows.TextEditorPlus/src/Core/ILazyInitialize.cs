/*
 * Two-stage setup contract run by LazyInitialzer: one call when the editor becomes editable, and
 * one when the document becomes non-empty.
 */
namespace Sytazo.Windows.TextEditorPlus.Core
{
    internal interface ILazyInitialize
    {
        void InitializeUntilEditable();
        void InitializeUntilNotEmpty();
    }
}
