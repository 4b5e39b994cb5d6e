// Stand-in for the Excel interop (Microsoft.Office.Interop.Excel) with the members Sytazo.Office calls. Excel is a host that
// cannot be had here: the viewer gets workbooks only from the DSOFramer control, which opens none without Office.
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
    public interface Application
    {
        Workbooks Workbooks { get; }
        Window ActiveWindow { get; }
        void Quit();
    }

    public interface Workbooks
    {
        Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password, object WriteResPassword,
            object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable, object Notify, object Converter,
            object AddToMru, object Local, object CorruptLoad);
    }

    public interface Workbook
    {
        object ActiveSheet { get; }
        void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended,
            object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution, object AddToMru, object TextCodepage,
            object TextVisualLayout, object Local);
        void ExportAsFixedFormat(XlFixedFormatType Type, object Filename, object Quality, object IncludeDocProperties,
            object IgnorePrintAreas, object From, object To, object OpenAfterPublish, object FixedFormatExtClassPtr);
        void Close(object SaveChanges, object Filename, object RouteWorkbook);
    }

    public interface Worksheet
    {
        Application Application { get; }
        Shapes Shapes { get; }
    }

    public interface Window
    {
        object Zoom { get; }
        int PointsToScreenPixelsX(int Points);
        int PointsToScreenPixelsY(int Points);
    }

    public interface Shapes
    {
        Shape AddLine(float BeginX, float BeginY, float EndX, float EndY);
        Shape AddPicture(string Filename, MsoTriState LinkToFile, MsoTriState SaveWithDocument, float Left, float Top, float Width, float Height);
    }

    public interface Shape
    {
        float Left { get; }
        float Top { get; }
        void Delete();
    }

    public enum XlFileFormat
    {
        /// <summary>
        /// Here it is 0, while Excel's interop gives xlOpenXMLWorkbook 51, so the file format value
        /// passed on differs.
        /// </summary>
        xlOpenXMLWorkbook
    }

    public enum XlSaveAsAccessMode
    {
        xlNoChange
    }

    public enum XlFixedFormatType
    {
        /// <summary>
        /// Here it is 0, the value Excel's interop gives xlTypePDF; there xlTypeXPS is 1.
        /// </summary>
        xlTypeXPS
    }

    public enum XlFixedFormatQuality
    {
        xlQualityStandard
    }
}
