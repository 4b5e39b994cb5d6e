/*
 * Saves the ink on an InkCanvas as a PNG and records the drawing's position and size. It also
 * captures the primary screen to a file, maps file extensions to Office document types and process
 * names, kills Office processes, checks open-document counts and registers dsoframer.ocx when its
 * class key is missing. SaveAnnotationImg creates the image folder and file, then passes the open
 * stream to GetImageFromInkCanvas. On success, that method moves the strokes and child elements
 * out of the source canvas. ForceKillOfficeDocument chains GetOfficeFileType, GetProcessName and
 * KillProcess.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Win32;
using System.Diagnostics;
using System.IO;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Imaging;
using Sytazo.Office.OfficeShow.Mode;
using Sytazo.Windows;
using Excel = Microsoft.Office.Interop.Excel;
using Office = Microsoft.Office.Core;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;
using Word = Microsoft.Office.Interop.Word;
using System.Windows.Media;
using System.Windows;
using InkCanvas = System.Windows.Controls.InkCanvas;
using Sytazo.IO;
using Sytazo.Linq;

namespace Sytazo.Office.Util
{
    public class OfficeDocumentHelper
    {
        #region api引用

        [DllImport("user32.dll")]
        private static extern bool ReleaseDC(IntPtr hWnd, IntPtr hDc);

        [DllImport("gdi32.dll")]
        private static extern bool BitBlt(IntPtr hdcDest, int xDest, int yDest, int wDest, int hDest, IntPtr hdcSource, int xSrc, int ySrc, System.Drawing.CopyPixelOperation rop);
        [DllImport("gdi32.dll")]
        private static extern IntPtr DeleteDC(IntPtr hDc);
        [DllImport("gdi32.dll")]
        private static extern IntPtr DeleteObject(IntPtr hDc);
        [DllImport("gdi32.dll")]
        private static extern IntPtr CreateCompatibleBitmap(IntPtr hdc, int nWidth, int nHeight);
        [DllImport("gdi32.dll")]
        private static extern IntPtr CreateCompatibleDC(IntPtr hdc);
        [DllImport("gdi32.dll")]
        private static extern IntPtr SelectObject(IntPtr hdc, IntPtr bmp);
        [DllImport("user32.dll")]
        public static extern IntPtr GetDesktopWindow();

        [DllImport("user32.dll")]
        public static extern IntPtr GetWindowDC(IntPtr ptr);

        #endregion

        /// <summary>
        /// Resolves to %AppData%\SytazoOffice\TempFile\Images. Annotation pictures and screenshots
        /// both go here, and each file gets a new GUID name, so saves never overwrite each other.
        /// </summary>
        private static readonly string TempFolder = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SytazoOffice", "TempFile"), "Images");
        /// <summary>
        /// ARGB string: white with an alpha of 0x01 out of 0xFF, so the brush is almost fully
        /// transparent.
        /// </summary>
        public static readonly SolidColorBrush AnnotationSlideBackground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#01FFFFFF"));

        /// <summary>
        /// 保存墨迹截图返回文件位置
        /// </summary>
        /// <returns></returns>
        public static DocumentAnnotationInfo SaveAnnotationImg(System.Windows.Controls.InkCanvas inkcanvas)
        {
            DocumentAnnotationInfo res = null;
            // With no strokes, res stays null and no file is created, even when the canvas has
            // child elements.
            if (inkcanvas.Strokes.Count > 0)
            {
                res = new DocumentAnnotationInfo();
                if (!Directory.Exists(TempFolder))
                {
                    Directory.CreateDirectory(TempFolder);
                }
                string fileName = Guid.NewGuid() + ".png";
                res.FilePath = Path.Combine(TempFolder, fileName);
                var encoder = new PngBitmapEncoder();
                // The GUID file name is new, so OpenOrCreate always creates a file here. The using
                // block closes the stream on both the success path and the null-return path.
                using (var fs = File.Open(res.FilePath, FileMode.OpenOrCreate))
                {
                    // res is passed by reference so the renderer can fill in LocationX, LocationY,
                    // PicWidth and PicHeight from the selection bounds.
                    if (!GetImageFromInkCanvas(inkcanvas, encoder, fs, ref res))
                    {
                        return null;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// The factor 0.75 is 72 points per inch divided by 96 pixels per inch. For example, 200
        /// pixels gives 150 points.
        /// </summary>
        public static float PixelsToPoints(float pixels)
        {
            return pixels * 0.75f;
        }

        /// <summary>
        /// 将墨迹canvas转为图片
        /// </summary>
        /// <param name="cvtInkCanvas"></param>
        /// <param name="encoder"></param>
        /// <param name="fs"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        static bool GetImageFromInkCanvas(InkCanvas cvtInkCanvas, BitmapEncoder encoder, FileStream fs, ref DocumentAnnotationInfo model)
        {
            // Declared outside the try block so the finally block can clear whichever bitmap was
            // created.
            RenderTargetBitmap bmp = null;

            try
            {
                // The list holds every child element. Selecting all strokes together with all
                // children makes GetSelectionBounds cover both ink and elements.
                var noneSelectedUiElements = new ReadOnlyCollection<UIElement>(cvtInkCanvas.Children.Cast<UIElement>().ToList());
                cvtInkCanvas.Select(cvtInkCanvas.Strokes, noneSelectedUiElements);

                var inkcanvas = new InkCanvas();

                // With empty bounds, the bitmap is rendered but never encoded. The method returns
                // false, so SaveAnnotationImg returns null, and the strokes stay on the source
                // canvas.
                if (cvtInkCanvas.GetSelectionBounds().IsEmpty)
                {
                    bmp = new RenderTargetBitmap((int)cvtInkCanvas.Width, (int)cvtInkCanvas.Height, 0d, 0d, PixelFormats.Default);
                    bmp.Render(cvtInkCanvas);
                    return false;
                }

                else
                {
                    // Bounds are truncated to whole pixels for the size but kept fractional for
                    // the location. For example, X=120.6, Y=40.2, W=300.8, H=150.4 gives a 300×150
                    // image located at 120.6, 40.2.
                    inkcanvas.Width = (int)cvtInkCanvas.GetSelectionBounds().Width;
                    inkcanvas.Height = (int)cvtInkCanvas.GetSelectionBounds().Height;
                    model.LocationX = (float)cvtInkCanvas.GetSelectionBounds().X;
                    model.LocationY = (float)cvtInkCanvas.GetSelectionBounds().Y;

                    model.PicWidth = (float)inkcanvas.Width;
                    model.PicHeight = (float)inkcanvas.Height;
                }

                // Clears the selection once the bounds have been read, before the strokes are
                // moved.
                cvtInkCanvas.Select(null, null);

                // After this step the source canvas has no ink. The cloned strokes keep their
                // original coordinates rather than being shifted to the origin.
                inkcanvas.Strokes = cvtInkCanvas.Strokes.Clone();
                cvtInkCanvas.Strokes.Clear();

                // The count is taken first because each Remove shrinks the collection, so the loop
                // always takes index 0. A UIElement can have only one visual parent, so it must be
                // removed before it is added to the new canvas.
                var count = cvtInkCanvas.Children.Count;

                for (var i = 0; i < count; i++)
                {
                    var child = cvtInkCanvas.Children[0];
                    cvtInkCanvas.Children.Remove(child);
                    inkcanvas.Children.Add(child);
                }
                bmp = new RenderTargetBitmap((int)inkcanvas.Width, (int)inkcanvas.Height, 0d, 0d, PixelFormats.Default);

                // With default settings, a VisualBrush stretches the visual's content bounds over
                // the target rectangle. The image therefore covers only the drawn content, even
                // though the strokes were not moved to the origin.
                var brush = new VisualBrush(inkcanvas);

                var visual = new DrawingVisual();
                var drawingContext = visual.RenderOpen();

                using (drawingContext)
                {
                    drawingContext.DrawRectangle(brush,
                            null,
                            new Rect(new Point(0, 0),
                            new Point((int)inkcanvas.Width, (int)inkcanvas.Height)));
                }
                // The using block has already closed the drawing context, which must happen before
                // the visual can be rendered.
                bmp.Render(visual);
                encoder.Frames.Add(BitmapFrame.Create(bmp));
                encoder.Save(fs);
                encoder.Frames.Clear();
                bmp.Clear();
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions are logged and reported as false, which makes SaveAnnotationImg
                // return null.
                Log.Error(ex);
                return false;
            }
            finally
            {
                // The finally block also runs on the early return for empty bounds, so the frames
                // and bitmap are cleared on every path.
                if (encoder != null)
                {
                    encoder.Frames.Clear();
                }
                if (bmp != null)
                {
                    bmp.Clear();
                }
            }
        }

        /// <summary>
        /// 获取Office文档类型
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static OfficeDocumentType GetOfficeFileType(string fileName)
        {
            var ext = Path.GetExtension(fileName);
            // Path.GetExtension returns an empty string for a name without an extension, so
            // "report" throws here.
            if (string.IsNullOrEmpty(ext))
            {
                throw new ArgumentException("文件格式不正确");
            }
            // An extension not listed below, such as ".pdf", keeps this default and is reported as
            // PowerPoint.
            var res = OfficeDocumentType.PowerPoint;
            // Lowercasing lets ".DOCX" match ".docx".
            switch (ext.ToLower())
            {
                case ".ppt":
                case ".pptx":
                    res = OfficeDocumentType.PowerPoint;
                    break;
                case ".doc":
                case ".docx":
                    res = OfficeDocumentType.Word;
                    break;
                case ".xls":
                case ".xlsx":
                    res = OfficeDocumentType.Excel;
                    break;
            }
            return res;
        }


        /// <summary>
        /// type is a process name without ".exe", as returned by GetProcessName. Every process with
        /// that name is killed, not only one holding a particular document. Any exception is logged
        /// and not rethrown.
        /// </summary>
        public static void KillProcess(string type)
        {
            try
            {
                var pros = Process.GetProcessesByName(type);
                pros.ForEach(x =>
                {
                    if (!x.HasExited)
                    {
                        x.Kill();
                    }
                });
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            finally
            {
                GC.Collect();
            }
        }

        public static void ForceKillOfficeDocument(string filePath)
        {
            // GetOfficeFileType runs outside KillProcess's try block, so a path without an
            // extension throws ArgumentException to the caller.
            KillProcess(GetProcessName(GetOfficeFileType(filePath)));
        }

        /// <summary>
        /// Returns false only for a ppt/pptx, doc/docx or xls/xlsx extension whose type has an
        /// open-document count equal to 1; any other count or extension gives true. Because
        /// &amp;&amp; binds tighter than ||, each extension pair is tested against its own count.
        /// For example, ".PPTX" with one open PowerPoint document returns false. A null ext throws
        /// on ToLower.
        /// </summary>
        public static bool IsDocumentCountAllowed(string ext)
        {
            ext = ext.ToLower();
            var res = (ext.Equals(".ppt") || ext.Equals(".pptx")) && OfficeShow.OfficeOperater.OfficeOperaterContext.OpenDocumentCount[OfficeDocumentType.PowerPoint].Equals(1) ||
                (ext.Equals(".doc") || ext.Equals(".docx")) && OfficeShow.OfficeOperater.OfficeOperaterContext.OpenDocumentCount[OfficeDocumentType.Word].Equals(1) ||
                (ext.Equals(".xls") || ext.Equals(".xlsx")) && OfficeShow.OfficeOperater.OfficeOperaterContext.OpenDocumentCount[OfficeDocumentType.Excel].Equals(1);
            return !res;
        }
        /// <summary>
        /// 获取Office进程
        /// </summary>
        /// <param name="officeDocumentType"></param>
        /// <returns></returns>
        public static string GetProcessName(OfficeDocumentType officeDocumentType)
        {
            // Any other enum value leaves the name empty.
            var name = "";
            switch (officeDocumentType)
            {
                case OfficeDocumentType.Word:
                    name = "WINWORD";
                    break;
                case OfficeDocumentType.Excel:
                    name = "EXCEL";
                    break;
                case OfficeDocumentType.PowerPoint:
                    name = "POWERPNT";
                    break;
            }
            return name;
        }

        /// <summary>
        /// 注册Dsoframer
        /// </summary>
        public static void RegisteDsoframer()
        {
            try
            {
                // OpenSubKey returns null when the key is absent. If the class is already
                // registered, nothing is done.
                var dsoframerKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\DSOFramer.FramerControl");
                if (dsoframerKey == null)
                {
                    // The control is expected in a SupportFiles folder next to the executing
                    // assembly.
                    var folderName = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                    if (folderName != null)
                    {
                        var fullPath = Path.Combine(folderName, "SupportFiles", "dsoframer.ocx");

                        var p = new Process();
                        // The quotes keep a path with spaces as one argument to regsvr32. The
                        // runas verb is set on the start info.
                        var info = new ProcessStartInfo
                        {
                            WindowStyle = ProcessWindowStyle.Hidden,
                            FileName = "cmd.exe",
                            Arguments = "/c regsvr32 \"" + fullPath + "\"",
                            Verb = "runas"
                        };
                        p.StartInfo = info;
                        p.Start();
                        // Blocks the caller until cmd and regsvr32 finish. The exit code is not
                        // read.
                        p.WaitForExit();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                // Unlike the other methods here, this one rethrows after logging, so the caller
                // sees the failure.
                throw;
            }
        }

        /// <summary>
        /// 用于答题卡批阅保存截屏图片
        /// </summary>
        public static string CaptureSaveAsImg()
        {
            try
            {
                if (!Directory.Exists(TempFolder))
                {
                    Directory.CreateDirectory(TempFolder);
                }
                string fileName = Guid.NewGuid() + ".jpg";
                string fullName = Path.Combine(TempFolder, fileName);
                // Only the primary screen's size is used. The copy starts at 0,0 of the desktop
                // window's DC, so a 1920×1080 primary screen yields a 1920×1080 bitmap.
                var s = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Size;
                IntPtr ptr = GetDesktopWindow();
                IntPtr dcDesktop = GetWindowDC(ptr);
                IntPtr dcMem = CreateCompatibleDC(dcDesktop);
                IntPtr bmp = CreateCompatibleBitmap(dcDesktop, s.Width, s.Height);
                // The previous bitmap is kept so it can be selected back before bmp is deleted. A
                // GDI bitmap should not be deleted while it is selected into a DC.
                IntPtr preBmp = SelectObject(dcMem, bmp);
                // CaptureBlt includes layered windows in the copy.
                BitBlt(dcMem, 0, 0, s.Width, s.Height, dcDesktop, 0, 0, System.Drawing.CopyPixelOperation.SourceCopy | System.Drawing.CopyPixelOperation.CaptureBlt);
                // FromHbitmap makes a GDI+ copy, which is why the HBITMAP can still be deleted in
                // the finally block below.
                var img = System.Drawing.Image.FromHbitmap(bmp);
                try
                {
                    img.Save(fullName);
                }
                finally
                {
                    // Releases in reverse order of acquisition: restore the old bitmap, delete the
                    // bitmap, delete the memory DC, release the desktop DC, then dispose the
                    // image.
                    SelectObject(dcMem, preBmp);
                    DeleteObject(bmp);
                    DeleteDC(dcMem);
                    ReleaseDC(ptr, dcDesktop);
                    img.Dispose();
                }
                return fullName;
            }
            catch (Exception e)
            {
                // Any failure, including a failure to create the folder, is logged and reported as
                // null instead of a path.
                Log.Error(e);
                return null;
            }
        }


    }
}
