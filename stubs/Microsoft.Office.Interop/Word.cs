// Stand-in for the Word interop (Microsoft.Office.Interop.Word) with the members Sytazo.Office calls. Word is a host that
// cannot be had here: the viewer gets documents only from the DSOFramer control, which opens none without Office.
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// Declares, as bodiless interfaces and one-member enums, the Word interop members the callers
    /// compile against.
    /// </summary>
    public interface _Application
    {
        Documents Documents { get; }
        Selection Selection { get; }
        float PointsToPixels(float Points);
        float PixelsToPoints(float Pixels);
        void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    public interface Application : _Application
    {
    }

    public interface Documents
    {
        Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles,
            ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument,
            ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible, ref object OpenAndRepair,
            ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform);
    }

    public interface Document
    {
        Application Application { get; }
        Window ActiveWindow { get; }
        PageSetup PageSetup { get; }
        Shapes Shapes { get; }
        void Save();
        void SaveAs(object FileName, object FileFormat);
        void ExportAsFixedFormat(string OutputFileName, WdExportFormat ExportFormat, bool OpenAfterExport, WdExportOptimizeFor OptimizeFor,
            WdExportRange Range, int From, int To, WdExportItem Item, bool IncludeDocProps, bool KeepIRM,
            WdExportCreateBookmarks CreateBookmarks, bool DocStructureTags, bool BitmapMissingFonts, bool UseISO19005_1, ref object FixedFormatExtClassPtr);
        void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    public interface Window
    {
        View View { get; }
        object RangeFromPoint(int x, int y);
        void GetPoint(out int ScreenPixelsLeft, out int ScreenPixelsTop, out int ScreenPixelsWidth, out int ScreenPixelsHeight, object obj);
    }

    public interface View
    {
        Zoom Zoom { get; }
    }

    public interface Zoom
    {
        int Percentage { get; }
    }

    public interface PageSetup
    {
        float LeftMargin { get; }
        float TopMargin { get; }
    }

    public interface Selection
    {
        void Copy();
        void PasteAndFormat(WdRecoveryType Type);
    }

    public interface Range
    {
        void Select();
    }

    public interface Shapes
    {
        Shape AddLine(float BeginX, float BeginY, float EndX, float EndY);
        Shape AddPicture(string FileName, ref object LinkToFile, ref object SaveWithDocument, object Left, object Top, object Width, object Height, ref object Anchor);
    }

    public interface Shape
    {
        float Left { get; set; }
        float Top { get; set; }
        WdRelativeHorizontalPosition RelativeHorizontalPosition { get; set; }
        WdRelativeVerticalPosition RelativeVerticalPosition { get; set; }
        void ZOrder(MsoZOrderCmd ZOrderCmd);
        void Select();
        void IncrementLeft(float Increment);
        void IncrementTop(float Increment);
        void Delete();
    }

    public enum WdSaveFormat
    {
        wdFormatDocument,
        /// <summary>
        /// Implicitly 1 here, while Word's value for wdFormatDocumentDefault is 16.
        /// </summary>
        wdFormatDocumentDefault
    }

    public enum WdRelativeHorizontalPosition
    {
        /// <summary>
        /// 0 here, while Word's value for this member is 1.
        /// </summary>
        wdRelativeHorizontalPositionPage
    }

    public enum WdRelativeVerticalPosition
    {
        /// <summary>
        /// 0 here, while Word's value for this member is 1.
        /// </summary>
        wdRelativeVerticalPositionPage
    }

    public enum WdRecoveryType
    {
        wdPasteDefault
    }

    public enum WdExportFormat
    {
        /// <summary>
        /// 0 here, while Word's value for wdExportFormatXPS is 18.
        /// </summary>
        wdExportFormatXPS
    }

    public enum WdExportOptimizeFor
    {
        wdExportOptimizeForPrint
    }

    public enum WdExportRange
    {
        wdExportAllDocument
    }

    public enum WdExportItem
    {
        wdExportDocumentContent
    }

    public enum WdExportCreateBookmarks
    {
        /// <summary>
        /// 0 here, while Word's value for this member is 2.
        /// </summary>
        wdExportCreateWordBookmarks
    }
}
