/*
 * Declares copy, cut and paste for a table, where TryPaste returns a bool.
 */
namespace Sytazo.Paint.Table
{
    public interface ITableClipboard
    {
        void Copy();

        bool TryPaste();

        void Cut();

        void SetTableFromClipboard(TableSaveInfo saveInfo);
    }
}
