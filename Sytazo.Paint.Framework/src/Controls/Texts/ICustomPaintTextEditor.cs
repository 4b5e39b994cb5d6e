/*
 * Adds two read-only capability flags to the IPaintTextEditors lookups.
 */
namespace Sytazo.Paint.Framework.Controls.Texts
{
    public interface ICustomPaintTextEditor : IPaintTextEditors
    {
        bool IsSupportPropertyFeedback { get; }
        bool IsContextMenuExtendable { get; }
    }
}
