/*
 * Drives an Excel workbook hosted in the framer control. On open it keeps the workbook. Save
 * writes only when the document is dirty or a save-as is pending, and annotation images go onto
 * the active sheet after screen pixels are converted to sheet points. Paging is not supported and
 * returns -1. Closing lowers the shared Excel open count and, when it reaches zero, passes the
 * document path to ForceKillOfficeDocument.
 */
using System;
using System.Runtime.InteropServices;
using AxDSOFramer;
using Sytazo.Office.OfficeShow.Mode;
using MsOffice = Microsoft.Office.Core;
using Sytazo.Office.Util;
using System.IO;
using Sytazo.IO;
using Sytazo.Windows.Threading;
using Sytazo.Windows.Input;

namespace Sytazo.Office.OfficeShow.OfficeOperater.Excel
{
    using Excel = Microsoft.Office.Interop.Excel;

    class ExcelOfficeOperater : OfficeOperaterBase
    {
        private Excel.Workbook _xBook;
        public ExcelOfficeOperater(AxFramerControl framer)
            : base(OfficeDocumentType.Excel, framer)
        {
        }

        protected override void DocumentOpened(object sender, _DFramerCtlEvents_OnDocumentOpenedEvent e)
        {
            base.DocumentOpened(sender, e);
            var control = sender as AxFramerControl;
            if (control != null)
            {
                // InsertAnnotation reads the active sheet from this field; until a document has
                // opened it stays null, and insertion then fails and reports
                // InsertAnnotationError.
                _xBook = control.ActiveDocument as Excel.Workbook;
            }
        }

        public override void Save()
        {
            try
            {
                // An unchanged workbook is not written unless IsSaveAs forces a write to SavePath.
                if (OfficeFramer.IsDirty || IsSaveAs)
                {
                    SaveForExcel();
                    // The flag is reset only after a successful write, so a failed save leaves it
                    // set and the next Save tries again.
                    IsSaveAs = false;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                // A failed save drops the path, so the next Save asks for one again.
                SavePath = null;
            }
        }

        private void SaveForExcel()
        {
            try
            {
                var xBook = OfficeFramer.ActiveDocument as Excel.Workbook;
                if (xBook == null)
                {
                    return;
                }

                // When the target file does not exist yet, SaveAs always uses the Open XML
                // workbook format, whatever extension SavePath has.
                if (File.Exists(SavePath))
                {
                    //是直接xlsx文档
                    OfficeFramer.Save(SavePath, true, null, null);
                }
                else
                {
                    //xls另存为xlsx文档
                    xBook.SaveAs(SavePath, Excel.XlFileFormat.xlOpenXMLWorkbook, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                }
            }
            catch (COMException ex)
            {
                Log.Error(ex);
                // Rethrown so that Save logs it and clears SavePath.
                throw;
            }
        }

        public override int PrePage()
        {
            return -1;
        }

        public override int NextPage()
        {
            return -1;
        }

        public override OfficePlayResult InsertAnnotation(DocumentAnnotationInfo model, bool isSave)
        {
            try
            {                
                var sheet = (Excel.Worksheet)_xBook.ActiveSheet;
                // A zero-size line at sheet point 0,0 is added only to find the screen pixels of
                // the sheet's top-left corner, and it is deleted once they are read.
                Excel.Shape tempShape = sheet.Shapes.AddLine(0, 0, 0, 0);
                int leftX = sheet.Application.ActiveWindow.PointsToScreenPixelsX((int)tempShape.Left);
                int topY = sheet.Application.ActiveWindow.PointsToScreenPixelsY((int)tempShape.Top);
                // A negative pixel result is replaced by a fixed offset, so the subtraction below
                // never uses a negative origin.
                if(topY<0)
                {
                    topY = 62;//标准Excel的高度
                }
                if(leftX <0)
                {
                    leftX = 34 ;//标准Excel的左侧未标题栏宽度
                }
             
                tempShape.Delete();
                // Zoom is a percentage, so 150 gives 1.5; a converted offset of 150 points is then
                // placed at 100 points on the sheet.
                float zoom = (float)Convert.ToDouble(sheet.Application.ActiveWindow.Zoom) / 100.0f;
                // The picture is embedded rather than linked. Its position is measured from the
                // sheet's top-left corner on screen and divided by the zoom.
                sheet.Shapes.AddPicture(model.FilePath,
                    MsOffice.MsoTriState.msoFalse, MsOffice.MsoTriState.msoCTrue, OfficeDocumentHelper.PixelsToPoints(model.LocationX - leftX) / zoom,
                    OfficeDocumentHelper.PixelsToPoints(
                        model.LocationY - topY) /
                    zoom,
                    OfficeDocumentHelper.PixelsToPoints(model.PicWidth) / zoom,
                    OfficeDocumentHelper.PixelsToPoints(model.PicHeight) / zoom);
            }
            catch (Exception e)
            {
                Log.Error(e);
                return OfficePlayResult.InsertAnnotationError;
            }

            return OfficePlayResult.Success;
        }

        public override void Close()
        {
            base.Close();
            // The count is lowered before the check, so zero here means this was the last open
            // Excel document.
            OfficeOperaterContext.OpenDocumentCount[OfficeDocumentType.Excel]--;
            if (OfficeOperaterContext.OpenDocumentCount[OfficeDocumentType.Excel] == 0)
            {
                OfficeDocumentHelper.ForceKillOfficeDocument(ActiveDocumentPath);
            }

            // A Close with no matching open event would take the count from 0 to -1. Resetting it
            // to 0 keeps the zero check above working for later documents.
            if (OfficeOperaterContext.OpenDocumentCount[OfficeDocumentType.Excel] < 0)
            {
                OfficeOperaterContext.OpenDocumentCount[OfficeDocumentType.Excel] = 0;
            }
        }
    }
}
