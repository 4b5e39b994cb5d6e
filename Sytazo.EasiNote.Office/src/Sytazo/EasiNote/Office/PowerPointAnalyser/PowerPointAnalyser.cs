/*
 * Imports a PowerPoint deck onto the board through PowerPoint interop. After checking the
 * extension and the installed Office version, it opens the deck as a PowerPointInfo; for each
 * slide in order it inserts a new board slide and converts the shapes by type. Pictures, tables
 * and text are copied to the clipboard and read back as images or RTF, other shape types are
 * exported as PNG files, and media become video elements. Embedded media are found by unpacking
 * the deck into the temp folder and reading each slide's XML and rels files. Board changes run
 * through the slide's Dispatcher, with positions from a static ShapePropertyFormat built before
 * the first shape.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Sytazo.EasiNote.Business.Services;
using Sytazo.EasiNote.Foundation.Extensions;
using Sytazo.EasiNote.Foundation.Services;
using Sytazo.IO;
using Sytazo.Office.Interfaces;
using Sytazo.Office.OfficeShow.Mode;
using Sytazo.Office.Util;
using Sytazo.Paint;
using Sytazo.Paint.Framework.Operations;
using Media = Sytazo.Paint.Media.Video;
using RichTextEditor = Sytazo.Paint.Features.Elements.Texts.TextElement;
using Sytazo.Windows;
using Sytazo.Windows.Controls;
using Sytazo.Windows.Media;
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.VisualBasic.Devices;
using Application = Microsoft.Office.Interop.PowerPoint.Application;
using Clipboard = System.Windows.Clipboard;
using DataFormats = System.Windows.DataFormats;
using File = System.IO.File;
using Image = System.Windows.Controls.Image;
using Keyboard = System.Windows.Input.Keyboard;
using Slide = Sytazo.Paint.Framework.Slide;
using Shape = Microsoft.Office.Interop.PowerPoint.Shape;
using Picture = Sytazo.Paint.Features.Elements.Images.Picture;
using Brush = System.Windows.Media.Brush;
using Point = System.Windows.Point;
using Thread = System.Threading.Thread;
// ReSharper disable FormatStringProblem
// ReSharper disable once CheckNamespace

namespace Sytazo.EasiNote.Office.PowerPointAnalyser
{
    /// <summary>
    /// Exported through MEF under the IOfficeOperate contract.
    /// </summary>
    [Export(typeof(IOfficeOperate))]
    public class PowerPointAnalyser : IOfficeOperate
    {
        /// <summary>
        /// Static; set at the start of AnalysisPowerPoint and closed at its end.
        /// </summary>
        private static PowerPointInfo _powerPointInfo;
        private PowerPointVersion _documentVersion;
        //当前使用的是否为等比例运算模式
        private bool _equalProportion = true;
        /// <summary>
        /// A failed verification only shows a dialog and returns, without throwing.
        /// </summary>
        public void OpenOfficeFile(string filePath)
        {
            if (!OpenOfficeVerification(filePath))
            {
                return;
            }
            // A FileFormatException is logged and rethrown as is. Any other exception is logged
            // and wrapped in a FileFormatException that carries the path.
            try
            {
                //只有对ppt的图片进行加载，此前对某些音视频文件进行尝试加载所造成的错误
                ImportFailedMeidaPaths.Clear();
                // A new cache for each file, so renamed media names from an earlier deck are not
                // reused.
                _mediaOriginalNameCache = new Dictionary<string, string>();

                ServiceManager.DialogService.ShowLoadingDialog(Lang.Get("FileImporting"), 3600);

                PowerPointInfo powerPointInfo = new PowerPointInfo(filePath);

                AnalysisPowerPoint(powerPointInfo);
            }
            catch (FileFormatException e)
            {
                Log.Error(e);
                throw;
            }
            catch (Exception e)
            {
                Log.Error(e);
                throw new FileFormatException(filePath, e);
            }
            finally
            {
                // The loading dialog is closed on success and on every exception.
                ServiceManager.DialogService.CloseLoadingDialog();
            }
        }
        public void SaveOfficeFile()
        {
            
        }

        private bool OpenOfficeVerification(string filePath)
        {
            // This check is case-sensitive, so 'Lesson.PPTX' is rejected here with the PPT-only
            // message.
            if (!filePath.EndsWith(".ppt") && !filePath.EndsWith(".pptx"))
            {
                ServiceManager.DialogService.Show(Lang.Get("Lang.Office.SupportPPTOnly"));
                return false;
            }
            // Stored before the Office check because UnZipAndInitPath later unpacks this file to
            // find embedded media.
            _pptFilePath = filePath;
            if (!IsPptInstalled())
            {
                ServiceManager.DialogService.Show(Lang.Get("OpenOfficeFileError"), Lang.Get("OpenFileErrorTitle"), MessageBoxButton.OK);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 判断机器是否安装微软办公软件
        /// </summary>
        /// <returns></returns>
        private static bool IsPptInstalled()
        {
            string version;
            var isintall = OfficeVerification.IsInstall(out version);
            // An installation reported as office2003 counts as not installed, whatever IsInstall
            // returned.
            if (version.Equals("office2003"))
            {
                return false;
            }
            return isintall;
        }

        private void FormatRichTextElementContent(RichTextEditor editor)
        {
        }
        /// <summary>
        /// Returns the full path of the first file in the directory whose name contains the URL's
        /// file name, or null when none does. For example, '../media/media1.mp4' is matched by the
        /// name 'media1.mp4'.
        /// </summary>
        private static string GetMediaFullPathInternal(string directory, string url)
        {
            var mediaFilename = Path.GetFileName(url);
            var directoryinfo = new DirectoryInfo(directory);
            foreach (var originalFilename in directoryinfo.GetFiles())
            {
                if (originalFilename.Name.Contains(mediaFilename))
                {
                    return originalFilename.FullName;
                }
            }
            return null;
        }


        #region 读取文件，将文件内容显示在黑板上
        //读取文件
        private void AnalysisPowerPoint(Object o)
        {
            // An argument that is not a PowerPointInfo, including null, ends the import before any
            // slide is added.
            _powerPointInfo = o as PowerPointInfo;
            if (_powerPointInfo == null)
            {
                return;
            }

            //计算出实际形状属性的比例因子
            double actualScale = ServiceManager.BoardService.CurrentSlide.Width / _powerPointInfo.SlideWidth;
            double actualScaleHeight = ServiceManager.BoardService.CurrentSlide.Height / _powerPointInfo.SlideHeight;
            // In equal-proportion mode both factors become the smaller one, so shapes keep their
            // aspect ratio and the whole deck fits the board. A 1920x1080 board and a 960x720 deck
            // give 2.0 and 1.5, and both factors become 1.5.
            if (_equalProportion)
            {
                var actual = actualScale < actualScaleHeight ? actualScale : actualScaleHeight;
                actualScaleHeight = actual;
                actualScale = actual;
            }
            // Must exist before any shape is handled, because every Formate call, including the
            // static media helper, goes through it.
            _shapePropertyFormat = new ShapePropertyFormat(actualScale, actualScaleHeight);
            var totalSlideCount = _powerPointInfo.SlideCount;
            //逐页处理PPT中的对象
            for (int slideNumber = 1; slideNumber < totalSlideCount + 1; slideNumber++)
            {
                // Copies the 1-based slide number for the dispatcher lambda; slides run from 1 to
                // SlideCount inclusive.
                int currentPage = slideNumber;

                // Reset for each slide, so GetEmbeddedMediaFullPath reloads that slide's XML on
                // its first media shape.
                _mediaIndex = 0;
                //获取当前页中所有的形状
                var shapes = _powerPointInfo.GetSlideShapes(slideNumber);
                // The board slide is created and its background set synchronously on the board's
                // UI thread, so the slide exists before its shapes are added.
                ServiceManager.BoardService.CurrentSlide.Dispatcher.Invoke(
                  new Action(() =>
                      {
                          var slide = new Slide();
                          ServiceManager.BoardService.InsertAndGoToNewSlideSmartly(slide);

                          var background = _powerPointInfo.GetSlideBackground(currentPage);
                          if (background != null)
                              slide.BackgroundInfo = new Sytazo.Paint.Framework.MediaBrushInfo(background);
                      })
                  );
                // Shapes go to whichever slide the board reports as current after
                // InsertAndGoToNewSlideSmartly.
                var boardSlide = ServiceManager.BoardService.CurrentSlide;
                foreach (var shape in shapes)
                {
                    this.AddShape(boardSlide, shape, slideNumber);
                }
            }
            // Returns to the first imported slide. With the current index at 7 after importing 5
            // slides, 7 - 5 + 1 = 3, the first of the five consecutive slides ending at 7.
            ServiceManager.BoardService.CurrentSlide.Dispatcher.Invoke(() => ServiceManager.BoardService.GoToSlideSmartly(ServiceManager.BoardService.CurrentSlideIndex - totalSlideCount + 1));
            _powerPointInfo.Close();

            // Paths collected by InternalAddMediaToBoard are listed one per line, followed by the
            // localized import error text.
            if (ImportFailedMeidaPaths.Count > 0)
            {
                //当ppt中有视频文件被删除时，才会需要发送提示
                ServiceManager.DialogService.Show(String.Format("{0}\r\n{1}", String.Join("\r\n", ImportFailedMeidaPaths.ToArray()), Lang.Get("Lang.File.ImportError")),
                                        Lang.Get("Lang.File.ImportErrorTitle"), MessageBoxButton.OK);
            }
        }

        //根据类型，将相应的形状添加到黑板上
        private void AddShape(Slide slide, Shape shape, int slideNumber)
        {
            try
            {
                // The clipboard branches copy first and then call AddToBoard, which reads the
                // clipboard back. Formate is evaluated after Copy, as an argument.
                switch (shape.Type)
                {
                    case Microsoft.Office.Core.MsoShapeType.msoPicture:
                        //转换为图片对象写入
                        shape.Copy();
                        AddToBoard(slide, WriteBoardType.Image, _shapePropertyFormat.Formate(shape));
                        break;
                    case Microsoft.Office.Core.MsoShapeType.msoPlaceholder:
                        //文本 msoPlaceholder文本占位符 msoTextBox  ----- 将占位符当做文本框处理
                        //如果占位符不具备TextFrame属性（或者内容为空），将其当作图片处理
                        if (shape.HasTextFrame == Microsoft.Office.Core.MsoTriState.msoTrue)
                        {
                            // A placeholder whose trimmed text is empty adds nothing at all, not
                            // even an image.
                            if (shape.TextFrame.TextRange.TrimText().Length == 0)
                            {
                                return;
                            }
                            shape.TextFrame.TextRange.Copy();
                            AddToBoard(slide, WriteBoardType.Text, _shapePropertyFormat.Formate(shape));
                        }
                        else
                        {
                            //转换为图片对象写入
                            shape.Copy();
                            AddToBoard(slide, WriteBoardType.Image, _shapePropertyFormat.Formate(shape));
                        }
                        break;
                    // Text boxes are copied without the empty-text check used for placeholders and
                    // text effects.
                    case Microsoft.Office.Core.MsoShapeType.msoTextBox:
                        //文本
                        shape.TextFrame.TextRange.Copy();
                        AddToBoard(slide, WriteBoardType.Text, _shapePropertyFormat.Formate(shape));
                        break;
                    case Microsoft.Office.Core.MsoShapeType.msoTextEffect:
                        //艺术字
                        if (shape.TextFrame.TextRange.TrimText().Length == 0)
                        {
                            return;
                        }
                        shape.TextFrame.TextRange.Copy();
                        AddToBoard(slide, WriteBoardType.Text, _shapePropertyFormat.Formate(shape));
                        break;
                    // The table is read back from the clipboard's "PNG" format in AddToBoard.
                    case Microsoft.Office.Core.MsoShapeType.msoTable:
                        //表格
                        shape.Copy();
                        AddToBoard(slide, WriteBoardType.Table, _shapePropertyFormat.Formate(shape));
                        break;
                    case Microsoft.Office.Core.MsoShapeType.msoMedia:
                        // The linked path is used only when a PowerPoint 2010 install is detected
                        // and SourceFullName is non-empty and outside "Temporary Internet
                        // Files\Content.MSO". Every other case goes to the unpacked-file lookup.
                        try
                        {
                            //库检测 office2010以上版本保存的文件 shape.LinkFormat.SourceFullName有值,但实际文件被保存在内存中，不应按照外链文件处理
                            //某些2013之前版本的WPS，LinkFormat.SourceFullName有值但可能为空字符串也可能是一个按规定应仅在office版本的office2010之后保存的
                            //LinkFormat.SourceFullName形如\\Content.MSO\F1193858.swf的文件路径，表示该媒体是被内嵌到文件中的

                            // 对于office2010以上版本保存的文件 shape.LinkFormat.SourceFullName=="Content.MSO\F1193858.avi"不同的视频字符包含不稳定，所以采用IndexOf进行匹配
                            if (OfficeVerification.IsInstallSpecificVersionOffice(PowerPointVersion.PowerPoint2010) && !string.IsNullOrEmpty(shape.LinkFormat.SourceFullName) && !shape.LinkFormat.SourceFullName.Contains("Temporary Internet Files\\Content.MSO"))
                            {
                                AddMediaLinkedToBoard(slide, shape, shape.LinkFormat.SourceFullName);
                            }
                            else
                            {
                                AddMediaEmbeddedToBoard(slide, slideNumber, shape);
                            }
                        }
                        catch (Exception e)
                        {
                            // Any exception from those checks or from the linked import is logged,
                            // and the embedded lookup is tried instead.
                            Log.Error(e);
                            AddMediaEmbeddedToBoard(slide, slideNumber, shape);
                        }
                        break;
                    // Unlisted shape types are exported as PNG; errors here are logged and the
                    // shape is skipped without stopping the import.
                    default:
                        try
                        {
                            AddShapeToBoardDefault(slide, shape);
                        }
                        catch (Exception exception)
                        {
                            Log.Error(exception);
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                // For the listed types any exception is logged and rethrown, which ends the import
                // and reaches OpenOfficeFile as a FileFormatException.
                Log.Error(e);
                throw;
            }
        }

        //解压PPT并且解压完成后，对文件路径进行初始化
        private bool UnZipAndInitPath()
        {
            // Unpacks on the first successful call only. Once _isUnZip is true, later calls skip
            // unpacking and reuse the paths computed then.
            var tempFolder = ServiceManager.AppPathService.TempFolder;
            if (!_isUnZip && ZipFileHelper.IsUnpackPptSuccess(_pptFilePath, tempFolder))
            {
                _isUnZip = true;
                _fileNameWithoutExtension = Path.GetFileNameWithoutExtension(_pptFilePath);
                // Paths follow the deck's zip layout under a folder named after the file. With
                // temp folder T and Lesson.pptx, media are in T\Lesson\ppt\media and slide rels in
                // T\Lesson\ppt\slides\_rels.
                _mediaPath = string.Format("{0}\\{1}\\ppt\\media",tempFolder,_fileNameWithoutExtension);
                _slidesPath = string.Format("{0}\\{1}\\ppt\\slides", tempFolder, _fileNameWithoutExtension);
                _slideRelsPath = string.Format("{0}\\{1}\\ppt\\slides\\_rels", tempFolder, _fileNameWithoutExtension);
                _documentAppXmlPath = string.Format("{0}\\{1}\\docProps\\app.xml", tempFolder, _fileNameWithoutExtension);
            }
            // False means unpacking failed, and the embedded media shape is then skipped.
            return _isUnZip;
        }

        //如果Shape未知类型，将其保存为图片写到黑板上
        private void AddShapeToBoardDefault(Slide slide, Shape shape)
        {
            // A GUID file name keeps exports of different shapes apart in the shared temp folder.
            var filename   = Guid.NewGuid()+".png";
            var path       = Path.Combine(ServiceManager.AppPathService.TempFolder, filename);
            shape.Export(path, PpShapeFormat.ppShapeFormatPNG, 0, 0, PpExportMode.ppRelativeToSlide);
            var propertys = _shapePropertyFormat.Formate(shape);//先计算结果再调用Dispatcher  否则与预计相差甚远 
            slide.Dispatcher.Invoke(() =>
           {
              
               // The picture uses the path returned by ImageOptimization.Optimization.
               path = ImageOptimization.Optimization(path, ServiceManager.AppPathService.TempFolder);
               Picture picture = new Picture(path) { VerticalAlignment = VerticalAlignment.Top, HorizontalAlignment = HorizontalAlignment.Left };
               picture.Bounds = new Rect(propertys.Thickness.Left, propertys.Thickness.Top, propertys.Width, propertys.Height);
               slide.Add(picture);
               // Among the shape paths in this class, only this one also records the insertion in
               // UndoRedo.
               ServiceManager.BoardService.UndoRedo.Insert(new AddElementsOperation(slide, picture));
           });
        }

        //将不同类型的Shape对象设置其显示在黑板上
        //写入时，考虑单独线程写入和多线程线写入的影响
        private void AddToBoard(Slide slide, WriteBoardType type, ShapePropertys propertys)
        {
            // Board work in every branch runs through slide.Dispatcher.Invoke; exceptions are
            // logged and rethrown to AddShape.
            try
            {
                switch (type)
                {
                    case WriteBoardType.Image:
                        //转换为图片对象写入
                        slide.Dispatcher.Invoke(
                          () =>
                          {
                              // When the clipboard has no image, nothing is added. The return
                              // leaves only the lambda, so the pause below still happens.
                              var bmp = Clipboard.GetImage();
                              if (bmp == null)
                              {
                                  return;
                              }
                              var file =
                                  ImageOptimization.Optimization(bmp.AsResourceFilePath(),
                                                                 ServiceManager.AppPathService.TempFolder);
                              Picture picture = new Picture(file);
                              picture.Bounds = new Rect(propertys.Thickness.Left, propertys.Thickness.Top, propertys.Width, propertys.Height);
                              slide.Add(picture);
                          }
                          );
                        break;
                    case WriteBoardType.Table:
                        //转换为图片对象写入
                        slide.Dispatcher.Invoke(() => {
                            // Reads the clipboard's "PNG" data as a MemoryStream, decodes it with
                            // BitmapFrame and saves it as a resource file before optimizing.
                            MemoryStream ms = (MemoryStream)System.Windows.Clipboard.GetData("PNG");
                            var temp = System.Windows.Media.Imaging.BitmapFrame.Create(ms).AsResourceFilePath();
                            //图表需要优化
                            var file = ImageOptimization.Optimization(temp, ServiceManager.AppPathService.TempFolder);
                            Picture picture = new Picture(file);
                            picture.Bounds = new Rect(propertys.Thickness.Left, propertys.Thickness.Top, propertys.Width, propertys.Height);
                            slide.Add(picture);
                        });
                        
                        break;
                    case WriteBoardType.Text:
                        //文本 
                        string rtf;
                        // RTF is read before switching to the dispatcher. With no RTF on the
                        // clipboard, the method returns at once and skips the pause.
                        object data = Clipboard.GetData(DataFormats.Rtf);
                        if (data == null)
                        {
                            return;
                        }
                        rtf = data.ToString();
                        slide.Dispatcher.Invoke(
                            () =>
                            {
                                // Only the width and the top-left location come from the shape;
                                // the content comes from the RTF.
                                RichTextEditor editor = new RichTextEditor() { Width = propertys.Width };
                                editor.Location = new Point(propertys.Thickness.Left, propertys.Thickness.Top);
                                RtfFormat.LoadFromRtf(editor, rtf);
                                this.FormatRichTextElementContent(editor);
                                slide.Add(editor);
                            }
                            );
                        break;
                }
                // Each shape handled here adds a 200 ms pause, so 50 such shapes spend about 10 s
                // sleeping.
                Thread.Sleep(200);
            }
            catch (Exception e)
            {
                Log.Error(e);
                throw;
            }
        }

        /// <summary>
        /// Linked media are loaded straight from the source path stored in the deck.
        /// </summary>
        private void AddMediaLinkedToBoard(Slide slide, Shape shape, string sourceFullPath)
        {
            InternalAddMediaToBoard(slide,shape,sourceFullPath);
        }
        /// <summary>
        /// Needs the unpacked deck and a resolved media path; when either is missing, the shape is
        /// skipped without a message.
        /// </summary>
        private void AddMediaEmbeddedToBoard(Slide slide,int slideNumber,Shape shape)
        {
            //如果没有解压文件  解压文件   并加载视频未播放元素
            if (!UnZipAndInitPath())
            {
                return;
            }
            var mediaFullPath = GetEmbeddedMediaFullPath(slideNumber);
            if (string.IsNullOrEmpty(mediaFullPath))
                return;
            InternalAddMediaToBoard(slide, shape, mediaFullPath);
        }
        /// <summary>
        /// Maps the current media shape of a slide to a file in the unpacked media folder, renaming
        /// that file to the name in field 3 of its media entry.
        /// </summary>
        private string GetEmbeddedMediaFullPath(int slideNumber)
        {
            //通过slidesPath找出对应的xml
            var slideXmlPath = string.Format(@"{0}\slide{1}.xml", _slidesPath, slideNumber);

            //通过_slideRelsPath同出对应的_rels下的xml
            var slideRelXmlPath = string.Format(@"{0}\slide{1}.xml.rels", _slideRelsPath, slideNumber);

            //媒体文件位置
            //此处的索引，实际在该文件中存在多个ppt可以插入视频的文件形如(<p:pic> <p:pic>)且对应视频类型可能不同，如果该类型为video类型，将使用mediaFlag的索引值
            _mediaIndex++;

            // Only the first media shape on a slide parses slide{n}.xml and its rels; later shapes
            // index the cached maps by their 1-based order.
            if (_mediaIndex == 1)
            {
                _mediaRelationInfos = OpenXmlAnalysis.ReadSlideMedias(slideXmlPath);
                _mediaUrlInfos = OpenXmlAnalysis.ReadSlideRels(slideRelXmlPath, "/media/");
            }

            // Entries are '*'-separated. Field 1, the media link, is the key into the rels map (field
            // 2 is the poster picture) and field 3 is the target file name. A missing key throws.
            var smallPicInfos = _mediaRelationInfos[_mediaIndex].Split('*');
            smallPicInfos[0].Equals("0");
            var type = smallPicInfos[1];
            var url = _mediaUrlInfos[type];
            var temp = Path.GetFileName(url);
            var suffix = Path.GetExtension(temp);
            // Path.GetExtension returns null only for a null name. A name without an extension
            // gives an empty suffix and passes.
            if (suffix == null)
            {
                throw new FileFormatException(string.Format("Embedded media xml file path \"{0}\" has no extension.", temp));
            }
            // Field 3 gets the media extension when it lacks one: 'clip' with media1.mp4 becomes
            // 'clip.mp4'.
            if (!smallPicInfos[3].EndsWith(suffix))
            {
                smallPicInfos[3] += suffix;
            }
            // An empty file name returns an empty string, and AddMediaEmbeddedToBoard then adds
            // nothing.
            if (string.IsNullOrEmpty(temp))
                return string.Empty;
            string assignedMediaPath;
            // A media file already handled in this deck reuses its renamed path instead of being
            // searched for and renamed again.
            if (_mediaOriginalNameCache.ContainsKey(temp))
            {
                assignedMediaPath = _mediaOriginalNameCache[temp];
            }
            else
            {
                var originalMediaPath = GetMediaFullPathInternal(_mediaPath, url);
                if (string.IsNullOrEmpty(originalMediaPath))
                    return string.Empty;
                //视频文件更改文件名
                assignedMediaPath = originalMediaPath.Replace(Path.GetFileName(originalMediaPath), smallPicInfos[3]);
                // The new path replaces the file name in the unpacked path with field 3; the
                // rename runs only when no file exists at that path yet.
                if (!File.Exists(assignedMediaPath))
                {
                    var fileRename = new Computer().FileSystem;
                    //更改指定路径的文件名为指定的文件名
                    fileRename.RenameFile(originalMediaPath, smallPicInfos[3]);
                }
                // Keyed by the rels file name, so later shapes that point to the same media file
                // skip the rename.
                _mediaOriginalNameCache.Add(temp, assignedMediaPath);
            }
            return assignedMediaPath;
        }
        /// <summary>
        /// 三个函数中的相同代码抽离出来
        /// </summary>
        /// <param name="slide"></param>
        /// <param name="shape"></param>
        /// <param name="localMediaPathWithOriginalName">需要执行的媒体文件所位于的路径</param>
        private static void InternalAddMediaToBoard(Slide slide, Shape shape, string localMediaPathWithOriginalName)
        {
            // Static, so it relies on the static _shapePropertyFormat set by AnalysisPowerPoint.
            var propertys = _shapePropertyFormat.Formate(shape);
            // Missing files are not reported here; they are collected, and AnalysisPowerPoint
            // lists them once the deck is closed.
            if (!File.Exists(localMediaPathWithOriginalName))
            {
                ImportFailedMeidaPaths.Add(localMediaPathWithOriginalName);
                return;
            }
            // Failures while creating or placing the media show a generic warning and skip the
            // shape instead of stopping the import.
            try
            {
                //新建一个Media对象
                var media = new Media(localMediaPathWithOriginalName);

                // The playback warning appears only if the element is still on the board when
                // loading fails.
                media.Failed += (s, e) =>
                {
                    // media 加载播放视频文件失败 e没有报错信息返回
                    if (!ServiceManager.BoardService.ContainsElement(media))
                    {
                        return;
                    }

                    ServiceManager.DialogService.Show(Lang.Get("MediaPlayingProblem"),
                                                       Lang.Get("Lang.File.WarnTitle"), MessageBoxButton.OK);
                };
                var point = new Point(propertys.Thickness.Left, propertys.Thickness.Top);

                // Fits the video inside the shape's box and keeps its aspect ratio. A 400x300 box
                // with 800x450 media gives 0.5 and about 0.667; 0.5 wins, so the video is 400x225
                // at the shape's top-left.
                var scaleX = propertys.Width  / media.Width;
                var scaleY = propertys.Height / media.Height;
                var scale = Math.Min(scaleX, scaleY);
                media.Bounds = new Rect(point, new Size(media.Width * scale, media.Height * scale));
                slide.Add(media);
            }
            catch (Exception)
            {
                //加载媒体文件时发生未知问题，请尝试重新打开：{0}
                ServiceManager.DialogService.Show(Lang.Get("MediaPlayUnknownProblem"),
                                                                                    Lang.Get("Lang.File.WarnTitle"), MessageBoxButton.OK);
            }
        }
        #endregion

        /// <summary>
        /// Tells AddToBoard which clipboard data to read: a bitmap image, RTF text, or a table's
        /// PNG data.
        /// </summary>
        public enum WriteBoardType
        {
            //图片
            Image,
            //文本
            Text,
            //表格
            Table
        }


        #region 属性和字段

        
        //将ppt解压缩到本地Temp目录下，解压成功之后，将该值设置为true，避免再次读取时再次进行解压处理
        private bool _isUnZip;

        //统计视频处理的次数，当前文件的信息已经在内存中保存
        private int _mediaIndex;
       
        /// <summary>
        /// The deck file name without its extension, which is also the name of its unpack folder in
        /// the temp folder.
        /// </summary>
        private string _fileNameWithoutExtension;
      
        /// <summary>
        /// Unpacked media folder, searched by GetMediaFullPathInternal.
        /// </summary>
        private string _mediaPath;

        /// <summary>
        /// Folders holding slide{n}.xml and slide{n}.xml.rels for the embedded media lookup; both
        /// are set by UnZipAndInitPath.
        /// </summary>
        private string _slidesPath;

        private string _slideRelsPath;
      
        /// <summary>
        /// Static and cleared at the start of each OpenOfficeFile; filled by
        /// InternalAddMediaToBoard with media paths that did not exist.
        /// </summary>
        private static readonly List<string> ImportFailedMeidaPaths = new List<string>();

        /// <summary>
        /// Set by UnZipAndInitPath to the unpacked docProps\app.xml.
        /// </summary>
        private string _documentAppXmlPath;
        /// <summary>
        /// 该项与原有的PowerPointService逻辑不符先暂时使用
        /// 已经记录的媒体文件名与对应生成的Office2007下的office文件名映射
        /// </summary>
        private Dictionary<string, string> _mediaOriginalNameCache;
        #endregion



        private string _pptFilePath;
        /// <summary>
        /// Media entries of the current slide keyed by their 1-based order, each a '*'-separated
        /// string; refilled on each slide's first media shape.
        /// </summary>
        private Dictionary<int, string> _mediaRelationInfos = new Dictionary<int, string>();
        /// <summary>
        /// Rels entries of the current slide, looked up by field 1 of a media entry to get the
        /// media URL.
        /// </summary>
        private Dictionary<string, string> _mediaUrlInfos = new Dictionary<string, string>();
        /// <summary>
        /// Static scale converter shared with the static InternalAddMediaToBoard and replaced for
        /// each imported deck.
        /// </summary>
        private static ShapePropertyFormat _shapePropertyFormat;
    }
}
