/*
 * Reads one saved table from an XML file and prints its skin, its column widths and one line for
 * each row. The table's save-info types are registered one by one before parsing, and a file whose
 * root does not parse to a table ends the run with exit code 1. Each cell prints as "(merged)" or
 * as its spans with its covered and remark notes.
 */
using System;
using System.IO;
using System.Linq;
using Sytazo.Paint.Remark;
using Sytazo.Paint.Table;
using Sytazo.Storage;

namespace Sytazo.Examples
{
    /// <summary>
    /// Sytazo.Paint.Table: read a table as the program saves it (its &lt;Table&gt; XML) and print its grid: row
    /// heights, column widths, merged, covered and remarked cells.
    /// </summary>
    public static class TableExample
    {
        public static int Run(string[] args)
        {
            if (args.Length != 1 || !File.Exists(args[0]))
            {
                Console.WriteLine("usage: table <table.xml>");
                return 2;
            }

            var manager = new SaveInfoManager();
            // Only these table types are registered, and TryRegisterType does not stop the loop if
            // a type cannot be added.
            foreach (var type in new[]
                     {
                         typeof(TableSaveInfo), typeof(TableSkinSaveInfo), typeof(RowSkinDetailSaveInfo), typeof(RowSaveInfo),
                         typeof(CellSaveInfo), typeof(RemarkSaveInfo), typeof(TableCellBoundsOutlineExtensionSaveInfo),
                         typeof(TableCellOutlineSaveInfo)
                     })
            {
                manager.TryRegisterType(type);
            }

            if (!(new XmlCompoundDocumentSaveInfoParser(manager).Parse(File.ReadAllText(args[0])) is TableSaveInfo table))
            {
                Console.WriteLine(args[0] + " holds no <Table>");
                return 1;
            }

            // A null skin type prints "custom", and missing column widths print as nothing.
            Console.WriteLine($"skin {table.Skin?.TableSkinType?.ToString() ?? "custom"}, columns {string.Join(" ", table.ColumnWidths ?? new())}");
            var rows = table.Rows ?? new();
            for (var r = 0; r < rows.Count; r++)
            {
                // A merged cell prints only "(merged)". Any other cell prints rows x columns, for
                // example "2x1 covered" when it spans two rows and IsErasable is set.
                var cells = rows[r].Cells.Select(cell =>
                    cell.HMerged || cell.VMerged ? "(merged)"
                    : $"{cell.RowSpan}x{cell.ColumnSpan}{(cell.IsErasable ? " covered" : "")}{(cell.Remark != null ? $" remark \"{cell.Remark.Content}\"" : "")}");
                Console.WriteLine($"row {r + 1} height {rows[r].Height}: {string.Join(" | ", cells)}");
            }

            return 0;
        }
    }
}
