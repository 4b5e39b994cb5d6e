/*
 * Drives a Word document hosted in the framer control. On open it keeps the document for
 * annotation. Save writes only when the document is dirty or a save-as is pending: .docx documents
 * go through the base Word save-as, and others through the framer. InsertAnnotation selects what
 * lies under the given point and uses a temporary zero-size line to learn the screen origin. It
 * then inserts the picture positioned relative to the page, and for .doc paths the picture is
 * copied and pasted at the line. Paging returns -1, and closing lowers the shared Word count.
 */
using System;
using System.Linq;
using AxDSOFramer;
using Sytazo.Office.OfficeShow.Mode;
using MsOffice = Microsoft.Office.Core;
using Sytazo.Office.Util;
using System.IO;
using Sytazo.IO;
using Sytazo.Windows.Threading;
using Sytazo.Windows.Input;
namespace Sytazo.Office.OfficeShow.OfficeOperater.Word
{
    using Word = Microsoft.Office.Interop.Word;

    class WordOfficeOperater : OfficeOperaterBase
    {
        private Word.Document _wordDocument;

        public WordOfficeOperater(AxFramerControl framer)
            : base(OfficeDocumentType.Word, framer)
        {
        }

        protected override void DocumentOpened(object sender, _DFramerCtlEvents_OnDocumentOpenedEvent e)
        {
            base.DocumentOpened(sender, e);
            var control = sender as AxFramerControl;
            if (control != null)
            {
                // InsertAnnotation reads this field; until a document opens it stays null, and
                // insertion reports InsertAnnotationError.
                _wordDocument = control.ActiveDocument as Word.Document;
            }
        }

        public override void Save()
        {
            try
            {
                if (OfficeFramer.IsDirty || IsSaveAs)
                {
                    // The branch uses the extension of the document the framer holds, not of
                    // SavePath, and ignores case, so Report.DOCX takes the .docx path; the null
                    // check covers a null name.
                    if (Path.GetExtension(OfficeFramer.DocumentFullName) != null && Path.GetExtension(OfficeFramer.DocumentFullName).ToLower().Equals(".docx"))
                    {
                        // SaveForOffice07 then picks .doc or default format from SavePath's own
                        // extension.
                        SaveForOffice07();
                    }
                    else
                    {
                        OfficeFramer.Save(SavePath, true, null, null);
                    }
                    // Reset only after a successful save, so a failed one stays pending.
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

        public override void Close()
        {
            base.Close();
            OfficeOperaterContext.OpenDocumentCount[OfficeDocumentType.Word]--;
            // Zero after the decrement means this was the last open Word document; a negative
            // count is reset to 0 below.
            if (OfficeOperaterContext.OpenDocumentCount[OfficeDocumentType.Word] == 0)
            {
                OfficeDocumentHelper.ForceKillOfficeDocument(ActiveDocumentPath);
            }

            if (OfficeOperaterContext.OpenDocumentCount[OfficeDocumentType.Word] < 0)
            {
                OfficeOperaterContext.OpenDocumentCount[OfficeDocumentType.Word] = 0;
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
            Word.Shape pointShape = null;
            try
            {
                // RangeFromPoint takes screen pixels and can return a Range or a Shape, so each
                // cast is tried in turn. Failures are only logged, and insertion continues.
                object range = _wordDocument.ActiveWindow.RangeFromPoint((int)model.LocationX, (int)model.LocationY);

                try
                {
                    ((Word.Range)range).Select();
                }
                catch (Exception ex)
                {

                    Log.Error(ex);
                    try
                    {
                        ((Word.Shape)range).Select();
                    }
                    catch (Exception exception)
                    {
                        Log.Error(exception);
                    }
                }

                // The zero-size line is added only to read its screen position through GetPoint;
                // left and top become the origin that annotation pixels are measured from.
                pointShape = _wordDocument.Shapes.AddLine(0f, 0f, 0f, 0f);
                int left,top,offsetX,offsetY;
                
                //目前此代码仅仅支持大于office2003的版本
                _wordDocument.ActiveWindow.GetPoint(out left, out top, out offsetX, out offsetY, pointShape);
                
                object objMissing = System.Reflection.Missing.Value;
                object linkToFile = false;
                object saveWithDocument = true;
                // The page margins are converted to pixels so the first placement can subtract
                // them from the annotation position.
                float leftPoint = _wordDocument.Application.PointsToPixels(_wordDocument.PageSetup.LeftMargin);
                float topPoint = _wordDocument.Application.PointsToPixels(_wordDocument.PageSetup.TopMargin);
                // A percentage of 200 gives 2, so the width becomes PixelsToPoints(PicWidth) / 2
                // points.
                float zoom = _wordDocument.ActiveWindow.View.Zoom.Percentage / 100.0f;
                Word.Shape pptShape = _wordDocument.Shapes.AddPicture(model.FilePath, ref linkToFile, ref saveWithDocument,
                     _wordDocument.Application.PixelsToPoints(model.LocationX - left-leftPoint),
                     _wordDocument.Application.PixelsToPoints(model.LocationY - top-topPoint),
                     _wordDocument.Application.PixelsToPoints(model.PicWidth) / zoom,
                    _wordDocument.Application.PixelsToPoints(model.PicHeight) / zoom, ref objMissing);

                // Both positions are made page-relative before Left and Top are set, so the values
                // below replace the margin-based placement used in AddPicture.
                pptShape.RelativeHorizontalPosition = Word.WdRelativeHorizontalPosition.wdRelativeHorizontalPositionPage;
                pptShape.RelativeVerticalPosition = Word.WdRelativeVerticalPosition.wdRelativeVerticalPositionPage;

                // At zoom 1.25, a point 200 px right of the origin is placed at
                // PixelsToPoints(200) / 1.25 points.
                pptShape.Left = _wordDocument.Application.PixelsToPoints(model.LocationX - left) / zoom;//水平
                pptShape.Top = _wordDocument.Application.PixelsToPoints(model.LocationY - top) / zoom;//垂直


                pptShape.ZOrder(MsOffice.MsoZOrderCmd.msoBringToFront);//图片移至顶层
                //兼容office04
                if (ActiveDocumentPath.ToLower().EndsWith("doc"))
                {
                    //再次选择图片，解决调图片顺序后 图片无法选择的问题
                    pptShape.Select();
                    //解决贴图过高显示不出来问题
                    pptShape.IncrementLeft(-10f);
                    pptShape.IncrementTop(-10f);
                    // The picture is copied, pasted at the temporary line's selection, and the
                    // original is deleted, leaving only the pasted copy.
                    _wordDocument.Application.Selection.Copy();
                    pointShape.Select();
                    _wordDocument.Application.Selection.PasteAndFormat(Word.WdRecoveryType.wdPasteDefault);
                    pptShape.Delete();
                }

                pointShape.Delete();
                // Cleared after deletion so the catch block below does not try to delete it again.
                pointShape = null;

                if (isSave)
                {
                    _wordDocument.Save();
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
                // On any failure the temporary line is removed if it was created, and errors from
                // that removal are only logged.
                if (pointShape != null)
                {
                    try
                    {
                        pointShape.Delete();
                    }
                    catch (Exception deleteException)
                    {
                        Log.Error(deleteException);
                    }
                }
                return OfficePlayResult.InsertAnnotationError;
            }
            return OfficePlayResult.Success;
        }
    }
}
