/*
 * Turns a Word, Excel or PowerPoint file into a list of per-page image paths. Resolve stores the
 * temp folder in the static _tempFolder, which every private helper reads, so calls running at the
 * same time with different folders interfere. ToXps copies the source under a GUID name, starts
 * the matching Office application through COM, exports the copy to XPS and quits the application.
 * XpsToImage then renders each XPS page to a numbered JPEG in a new subfolder. PptExportToImage is
 * a separate path that uses PowerPoint's own Export and returns null on failure instead of an
 * empty list.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using Excel = Microsoft.Office.Interop.Excel;
using Word = Microsoft.Office.Interop.Word;
using Sytazo.IO;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace Sytazo.Office.Util
{
    public static class OfficeImageConverter
    {
        /// <summary>
        /// Set on every Resolve call; ToXps, the three export methods and XpsToImage build their
        /// paths from it.
        /// </summary>
        private static string _tempFolder;
        /// <summary>
        /// A missing file, or conversion output that doesn't exist, gives an empty list. COM
        /// exceptions from the export methods are not caught here and reach the caller.
        /// </summary>
        public static List<string> Resolve(string fileName, string tempFolder)
        {
            _tempFolder = tempFolder;
            var result = new List<string>();
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
            {
                return result;
            }
            var xpsFile = ToXps(fileName);
            return string.IsNullOrEmpty(xpsFile) || !File.Exists(xpsFile) ? result : XpsToImage(xpsFile);
        }

        private static string ToXps(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return null;
            }
            // Office opens a copy, not the caller's file. The extension is kept so the dispatch
            // below works, for example "report.DOCX" becomes "<temp>\<guid>.DOCX", which
            // lowercases to ".docx" and goes to DocToXps. File.Copy throws if the folder does not
            // exist.
            var path = _tempFolder + "\\" + Guid.NewGuid() + Path.GetExtension(fileName);
            File.Copy(fileName, path);
            fileName = path;
            var extension = Path.GetExtension(fileName).ToLower();
            if (extension == ".doc" || extension == ".docx") return DocToXps(fileName);
            if (extension == ".xls" || extension == ".xlsx") return XlsToXps(fileName);
            if (extension == ".ppt" || extension == ".pptx") return PptToXps(fileName);
            // Any other extension returns null, which Resolve turns into an empty list.
            return null;
        }

        private static string XlsToXps(string fileName)
        {
            var tempName = _tempFolder + "\\" + Guid.NewGuid() + ".xps";

            Excel.Application app = null;
            Excel.Workbook workbook = null;
            try
            {
                object omissing = System.Reflection.Missing.Value;
                // Creates the application from its class id and casts it to Excel.Application. An
                // InvalidCastException here propagates to the caller.
                app = (Excel.Application)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));
                workbook = app.Workbooks.Open(fileName, omissing, omissing, omissing, omissing, omissing, omissing, omissing, omissing, omissing, omissing, omissing, omissing, omissing, omissing);
                // true is IncludeDocProperties and false is IgnorePrintAreas, so the workbook's
                // print areas limit what is exported.
                workbook.ExportAsFixedFormat(Excel.XlFixedFormatType.xlTypeXPS, tempName, Excel.XlFixedFormatQuality.xlQualityStandard, true, false, omissing, omissing, omissing, omissing);
            }
            finally
            {
                if (workbook != null)
                {
                    // SaveChanges is true, but it applies to the temporary copy, so the caller's
                    // file is not changed.
                    workbook.Close(true, Type.Missing, Type.Missing);
                }
                if (app != null)
                {
                    app.Quit();
                }
                // Two collect-and-finalize passes finalize the COM wrappers for the workbook and
                // application. Objects freed by the first pass's finalizers are reclaimed in the
                // second.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            // Returned even when Excel wrote nothing; Resolve's File.Exists check handles that
            // case.
            return tempName;
        }

        private static string DocToXps(string fileName)
        {
            var tempName = _tempFolder + "\\" + Guid.NewGuid() + ".xps";
            var missing = Type.Missing;
            object objName = fileName;
            // Created before the try block, so a failure here leaves nothing to quit.
            Microsoft.Office.Interop.Word.Application app = (Word.Application)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("000209FF-0000-0000-C000-000000000046")));
            Microsoft.Office.Interop.Word.Document document = null;

            try
            {
                document = app.Documents.Open(ref objName, ref missing, ref missing, ref missing,
                    ref missing, ref missing, ref missing, ref missing, ref missing, ref missing,
                    ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);
                // Exports the whole document content, without markup, optimized for print. The 0,
                // 0 page range is ignored for wdExportAllDocument, and OpenAfterExport is false.
                if (document != null)
                    document.ExportAsFixedFormat(tempName, Microsoft.Office.Interop.Word.WdExportFormat.wdExportFormatXPS, false,
                                                 Word.WdExportOptimizeFor.wdExportOptimizeForPrint, Word.WdExportRange.wdExportAllDocument, 0, 0,
                                                 Word.WdExportItem.wdExportDocumentContent, true, true, Word.WdExportCreateBookmarks.wdExportCreateWordBookmarks, true,
                                                 true, false, ref missing);
            }
            finally
            {
                if (document != null) document.Close(ref missing, ref missing, ref missing);
                (app as Microsoft.Office.Interop.Word._Application).Quit(ref missing, ref missing, ref missing);
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            return tempName;
        }

        private static string PptToXps(string fileName)
        {
            var tempName = _tempFolder + "\\" + Guid.NewGuid() + ".xps";
            PowerPoint.Application app = null;
            PowerPoint.Presentation pptObj = null;
            try
            {
                app = (PowerPoint.Application)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("91493441-5A91-11CF-8700-00AA0060263B")));
                // The three flags mean read-only, not untitled, and no window.
                pptObj = app.Presentations.Open(fileName,
                    MsoTriState.msoTrue, MsoTriState.msoFalse, MsoTriState.msoFalse);
                // msoTrue here embeds TrueType fonts in the XPS.
                pptObj.SaveAs(tempName, PowerPoint.PpSaveAsFileType.ppSaveAsXPS, MsoTriState.msoTrue);
            }
            finally
            {
                if (pptObj != null) pptObj.Close();
                if (app != null) app.Quit();
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            return tempName;
        }

        private static List<string> XpsToImage(string fileName)
        {
            var list = new List<string>();
            // The trailing separator lets page files be appended directly, as in
            // "<temp>\<guid>\0.jpg".
            var tempDic = _tempFolder + "\\" + Guid.NewGuid() + "\\";
            Directory.CreateDirectory(tempDic);
            // Declared with using, the XPS document is disposed when the method exits, after all
            // pages, and also on the early return when there is no sequence.
            using var doc = new XpsDocument(fileName, FileAccess.Read);
            var fds = doc.GetFixedDocumentSequence();
            if (fds == null) return list;
            for (var index = 0; index < fds.DocumentPaginator.PageCount; index++)
            {
                var document = fds.DocumentPaginator.GetPage(index);
                // Page size is in device-independent units of 1/96 inch and is truncated. For
                // example, an A4 page of 793.7×1122.5 becomes a 793×1122 bitmap.
                var bmp = new RenderTargetBitmap((int)(document.Size.Width), (int)(document.Size.Height), 0d, 0d, System.Windows.Media.PixelFormats.Default);
                bmp.Render(document.Visual);
                var encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bmp));
                // Pages are numbered from 0, so the list order matches the page order.
                var currentPicPath = tempDic + index + ".jpg";
                using (var fs = File.Open(currentPicPath, FileMode.OpenOrCreate))
                {
                    encoder.Save(fs);
                    bmp.Clear();
                    encoder.Frames.Clear();
                    fs.Close();
                }
                list.Add(currentPicPath);
            }
            return list;
        }

        /// <summary>
        /// 点击Ppt，开始转换
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="tempFolder"></param>
        /// <returns></returns>
        public static List<string> PptExportToImage(string fileName, string tempFolder)
        {
            // The returned images are listed from this GUID folder after Export. If it doesn't
            // exist then, GetFiles throws DirectoryNotFoundException, which is caught below.
            var folderName = Path.Combine(tempFolder, Guid.NewGuid().ToString());
            PowerPoint.Application app = null;
            PowerPoint.Presentation pptObj = null;
            try
            {
                app = (PowerPoint.Application)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("91493441-5A91-11CF-8700-00AA0060263B")));
                //打开Powerpoint
                pptObj = app.Presentations.Open(fileName,
                    MsoTriState.msoTrue, MsoTriState.msoFalse, MsoTriState.msoFalse);
                //通过Powerpoint的Export方法输入为图片
                pptObj.Export(folderName, ".jpg", 0, 0);

                //通知排序，为了超过10页的，不会后面跟着第一页的情况
                var dir = new DirectoryInfo(folderName);
                // This order is only right if Export writes slides in sequence with distinct
                // creation times.
                return dir.GetFiles("*.jpg").OrderBy(x => x.CreationTime).Select(imgfile => imgfile.FullName).ToList();
            }
            catch (InvalidCastException ex)
            {
                // Every catch returns null, so callers must handle both null from here and an
                // empty list from Resolve.
                Log.Error(ex + "            " + "Tips:其他版本的Office或者WPS卸载不干净");
                return null;
            }
            catch (DirectoryNotFoundException ex)
            {
                Log.Error(ex + "              " + "Tips:初始化列表失败");
                return null;
            }
            catch (COMException ex)
            {
                Log.Error(ex + "          " + "Tips:打开WPS文档或者2003的pptx文档");
                return null;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return null;
            }
            finally
            {
                // The result list is built before this runs, so the finally block closes and quits
                // PowerPoint after the return value is already computed.
                if (pptObj != null) pptObj.Close();
                //最后关闭什么office，因为还要关闭相关的office资源

                if (app != null) app.Quit();
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }
    }
}
