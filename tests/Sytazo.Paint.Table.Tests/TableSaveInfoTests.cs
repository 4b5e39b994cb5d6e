/*
 * Round-trips table save infos through XmlCompoundDocumentSaveInfoParser, both as a whole table
 * and wrapped in an ElementSaveInfoCollection the way copied cells are. NewTable builds a 2 x 3
 * table whose cells cover a merge, a remark and a border extension, and the asserts check that
 * each survives Deparse and Parse. The last test shows that Clone gives a copied remark a new
 * 32-digit lowercase hex id each time.
 */
using System.Collections.Generic;
using System.Linq;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Remark;
using Sytazo.Storage;
using Xunit;

namespace Sytazo.Paint.Table.Tests
{
    /// <summary>
    /// A table's save info written as the document XML and read back. Mono has no PresentationCore, so
    /// what holds WPF values there (the cells' rich text, Standard brushes and thicknesses) is left out.
    /// </summary>
    public class TableSaveInfoTests
    {
        private static XmlCompoundDocumentSaveInfoParser Parser()
        {
            var manager = new SaveInfoManager();
            // Each save info type that can appear in the XML must be registered with the manager
            // before the parser can read it back.
            foreach (var type in new[]
                     {
                         typeof(TableSaveInfo), typeof(TableSkinSaveInfo), typeof(RowSkinDetailSaveInfo), typeof(RowSaveInfo),
                         typeof(CellSaveInfo), typeof(RemarkSaveInfo), typeof(TableCellBoundsOutlineExtensionSaveInfo),
                         typeof(TableCellOutlineSaveInfo), typeof(ElementSaveInfoCollection)
                     })
            {
                manager.TryRegisterType(type);
            }

            return new XmlCompoundDocumentSaveInfoParser(manager);
        }

        /// <summary>
        /// Rows and columns count from 1, and every cell starts with a span of 1 in each direction.
        /// </summary>
        private static CellSaveInfo Cell(int row, int column) => new() { Row = row, Column = column, RowSpan = 1, ColumnSpan = 1 };

        /// <summary>
        /// 2 x 3: the first row's first two cells merged, a covered cell with a remark, a dashed left border on
        /// the last cell.
        /// </summary>
        private static TableSaveInfo NewTable()
        {
            // The first cell spans two columns, and the cell it covers is kept in the row with
            // HMerged set, so each row still holds three cells.
            var merged = Cell(1, 1);
            merged.ColumnSpan = 2;
            var hidden = Cell(1, 2);
            hidden.HMerged = true;
            var remarked = Cell(2, 1);
            remarked.IsErasable = true;
            remarked.Remark = new RemarkSaveInfo { Id = "r1", Title = "Total", Content = "sum of the column", IsShowed = true };
            var bordered = Cell(2, 3);
            // Only the left outline is set, so after loading the top outline is expected to stay
            // null.
            bordered.Extensions = new List<SaveInfo>
            {
                new TableCellBoundsOutlineExtensionSaveInfo
                {
                    LeftOutline = new TableCellOutlineSaveInfo { Thickness = 3, LineType = "Dash" }
                }
            };
            return new TableSaveInfo
            {
                Skin = new TableSkinSaveInfo { TableSkinType = TableSkinType.DarkBlue, StrokeThickness = 1 },
                ColumnWidths = new List<double> { 120, 80, 100 },
                CellHPadding = 24,
                CellVPadding = 16,
                Rows = new List<RowSaveInfo>
                {
                    new() { Height = 40, Cells = new List<CellSaveInfo> { merged, hidden, Cell(1, 3) } },
                    new() { Height = 30, Cells = new List<CellSaveInfo> { remarked, Cell(2, 2), bordered } }
                }
            };
        }

        [Fact]
        public void TableSurvivesSaveAndLoad()
        {
            var parser = Parser();
            // Deparse turns the table into XML text and Parse builds a new TableSaveInfo from it,
            // with no shared objects.
            var text = parser.Deparse(NewTable());
            var table = (TableSaveInfo) parser.Parse(text);

            Assert.Equal(TableSkinType.DarkBlue, table.Skin.TableSkinType);
            Assert.Equal(new[] { 120d, 80, 100 }, table.ColumnWidths);
            Assert.Equal(16, table.CellVPadding);
            Assert.Equal(new[] { 40d, 30 }, table.Rows.Select(row => row.Height));
            Assert.Equal(new[] { 3, 3 }, table.Rows.Select(row => row.Cells.Count));

            var first = table.Rows[0].Cells;
            // The span and the merge flag stay separate: the spanning cell is not itself HMerged.
            Assert.Equal((2, false), (first[0].ColumnSpan, first[0].HMerged));
            Assert.True(first[1].HMerged);

            var remarked = table.Rows[1].Cells[0];
            Assert.True(remarked.IsErasable);
            Assert.Equal(("r1", "Total", "sum of the column", true),
                (remarked.Remark.Id, remarked.Remark.Title, remarked.Remark.Content, remarked.Remark.IsShowed));
            // A cell that had no remark still has none after loading.
            Assert.Null(table.Rows[1].Cells[1].Remark);

            var border = table.Rows[1].Cells[2].Extensions.OfType<TableCellBoundsOutlineExtensionSaveInfo>().Single();
            Assert.Equal((3d, "Dash"), (border.LeftOutline.Thickness, border.LeftOutline.LineType));
            Assert.Null(border.TopOutline);
        }

        /// <summary>
        /// Copied cells go to the clipboard file and back through the parser the start sets: a paste places them by
        /// their row and column, and tells the part of a table from a whole one.
        /// </summary>
        [Fact]
        public void CopiedCellsKeepTheirPlaceThroughTheClipboardParser()
        {
            var parser = Parser();
            // The copied cells go through the same parser with IsRuntime set, as the paste path
            // uses it.
            parser.IsRuntime = true;
            var copied = NewTable();
            copied.IsWholeTable = false;

            // A paste reads an ElementSaveInfoCollection, so the table is wrapped in one and
            // unwrapped after parsing.
            var text = parser.Deparse(new ElementSaveInfoCollection { Elements = new List<ElementSaveInfo> { copied } });
            var pasted = (TableSaveInfo) ((ElementSaveInfoCollection) parser.Parse(text)).Elements.Single();

            Assert.False(pasted.IsWholeTable);
            // Cells come back in row-then-column order with their original Row and Column, covered
            // cell included.
            Assert.Equal(new[] { (1, 1), (1, 2), (1, 3), (2, 1), (2, 2), (2, 3) },
                pasted.Rows.SelectMany(row => row.Cells).Select(cell => (cell.Row, cell.Column)));
        }

        [Fact]
        public void CopiedTableGetsNewRemarkIds()
        {
            var source = NewTable();
            // The table is loaded first and then cloned, so the check covers Clone applied to
            // parsed data.
            var copy = (TableSaveInfo) ((TableSaveInfo) Parser().Parse(Parser().Deparse(source))).Clone();

            var id = copy.Rows[1].Cells[0].Remark.Id;
            Assert.NotEqual("r1", id);
            // The new id is 32 lowercase hex digits.
            Assert.Matches("^[0-9a-f]{32}$", id);
            // Cloning the copy again gives yet another id, so no two clones share a remark id.
            Assert.NotEqual(id, ((TableSaveInfo) copy.Clone()).Rows[1].Cells[0].Remark.Id);
        }
    }
}
