using Sytazo.EasiNote.Foundation.Attributes;
using Sytazo.EasiNote.Foundation.Interface;
using Sytazo.Paint.Table;

namespace Sytazo.Start
{
    /// <summary>
    /// "Table": Sytazo.Paint.Table's table of three rows and three columns, in Sytazo.Paint.Table's default sizes (a taller header row) and the
    /// default skin type, Gray; the cells are made from the skin, so it is set first.
    /// </summary>
    [UtilitiesExport(typeof(TableUtilities), Type = UtilitiesType.Painting)]
    public class TableUtilities : UtilitiesBase
    {
        protected override void OnStartUp()
        {
            var table = new TableElement();
            table.SetTableSkinByType(TableSkinType.Gray);
            table.CreateTableByRowAndColumn(3, 3, (TableLayoutHelper.DefaultHeaderHeight, TableLayoutHelper.DefaultRowHeight),
                (TableLayoutHelper.DefaultColumnWidth, TableLayoutHelper.DefaultColumnWidth));
            BoardTools.Insert(table);
        }
    }
}
