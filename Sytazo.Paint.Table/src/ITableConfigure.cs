/*
 * Declares read-only accessors that hand out the table's operator objects through one
 * configuration contract.
 */
namespace Sytazo.Paint.Table;

public interface ITableConfigure
{
    IWiresOperator WiresOperation { get; }

    IMergeCellOperator MergeOperation { get; }

    ICellEventOperator CellOperator { get; }

    ITableClipboard TableClipboard { get; }

    /// <summary>
    /// Internal, so this member is visible only inside its own assembly.
    /// </summary>
    internal ITableClipboardParsingFilterProvider TableClipboardParsingFilterProvider { get; }

    IAdaptation TableAdaptation { get; }
}
