/*
 * Drives an Office document viewer window. It hosts the document in an ActiveX framer control
 * inside the window's WinForms host, binds toolbar commands for mouse, pen, eraser, save, screen
 * switch, close and slideshow navigation, and keeps ink annotations on an InkCanvas. During a
 * slideshow each slide's strokes live in StrokeCollection, one slot per 1-based page number. A
 * page move saves the canvas into the slot of the page being left, clears the canvas, moves, and
 * copies the new page's slot back, with CurrentPageIndex and _isEndPlayingPage as the shared state
 * between these steps. Saving renders the stored strokes into images and hands them to the Office
 * operater before the document itself is saved. Timers fade the navigation buttons after idle time
 * and defer the start and stop of the slideshow.
 */
namespace Sytazo.Office.OfficeShow.ViewModel
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;

    using AxDSOFramer;

    using Sytazo.IO;
    using Sytazo.Linq;
    using Sytazo.Office.OfficeShow.Mode;
    using Sytazo.Office.OfficeShow.OfficeOperater;
    using Sytazo.Office.OfficeShow.OfficeOperater.PowerPoint;
    using Sytazo.Office.OfficeShow.Views;
    using Sytazo.Office.Util;
    using Sytazo.Windows;
    using Sytazo.Windows.Controls;
    using Sytazo.Windows.Environments;
    using Sytazo.Windows.Input;
    using Sytazo.Windows.Notifications;
    using Sytazo.Office.OfficeShow.ViewModel;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.ViewModel;

    using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
    using DialogResult = System.Windows.Forms.DialogResult;
    using MouseOperater = Sytazo.Office.Util.MouseOperater;
    using SaveFileDialog = System.Windows.Forms.SaveFileDialog;

    #endregion

    //流程
    //播放ppt会给当前页码赋初值，保证能够显示批注
    //播放ppt时，当跳页时，上一页的批注会保存下来并清空画布，当请求下一页时再恢复下一页批注，
    //当在最后一页时，再跳批注将被清空，不会保存下来
    //当退出播放时，最后一页的批注被保存起来，以供回过头来就能显示批注

    /// <summary>
    /// Office文档展示的操作ViewModel
    /// </summary>
    internal class OperatingViewModel : NotificationObject
    {
        /// <summary>
        /// 对应的OfficeViewMainWin控件
        /// </summary>
        public OfficeViewMainWin OfficeViewMainWin;

        /// <summary>
        /// 是否在最后一页
        /// </summary>
        private bool _isEndPlayingPage;

        /// <summary>
        /// office控件
        /// </summary>
        public OfficeOperaterBase OfficeOperater;

        /// <summary>
        /// 是否正在关闭office
        /// </summary>
        private bool _isClosing;

        /// <summary>
        /// 存储每页的批注信息
        /// </summary>
        public List<StrokeCollection> StrokeCollection;

        /// <summary>
        /// 批注的InkCanvas
        /// </summary>
        private InkCanvas _annotationInkCanvas = new InkCanvas();

        /// <summary>
        /// 当前页码
        /// </summary>
        private int _currentPageIndex;

        /// <summary>
        /// 转换的文件存放的临时目录
        /// </summary>
        private readonly string _tempFolder;

        /// <summary>
        /// 隐藏导航条的Timer
        /// </summary>
        private readonly DispatcherTimer _hiddenNaviBtnTimer;

        /// <summary>
        /// 开始播放ppt的Timer
        /// </summary>
        private readonly DispatcherTimer _startPlaySlidetimer;

        /// <summary>
        /// 是否支持相应的操作
        /// </summary>
        public OperatingModel OperatingModel { get; set; }

        #region ICommand

        /// <summary>
        /// 鼠标模式按钮的Command
        /// </summary>
        public ICommand MouseModeCmd { get; private set; }

        /// <summary>
        /// 播放PPT按钮的Command
        /// </summary>
        public ICommand PptSlideModeCmd { get; private set; }

        /// <summary>
        /// 批注按钮的Command
        /// </summary>
        public ICommand NorPenCmd { get; private set; }

        /// <summary>
        /// 橡皮擦按钮的Command
        /// </summary>
        public ICommand EraserCmd { get; private set; }

        /// <summary>
        /// 保存按钮的Command
        /// </summary>
        public ICommand SaveCmd { get; private set; }

        /// <summary>
        /// 切屏按钮的Command
        /// </summary>
        public ICommand SwitchCmd { get; private set; }

        /// <summary>
        /// 关闭按钮的Command
        /// </summary>
        public ICommand DocumentCloseCmd { get; private set; }

        /// <summary>
        /// 展示底部导航条的按钮Command
        /// </summary>
        public ICommand ShowToolBarCmd { get; private set; }

        /// <summary>
        /// PPT上一页的Command
        /// </summary>
        public ICommand PptPrePageCmd { get; private set; }

        /// <summary>
        /// PPT下一页的Command
        /// </summary>
        public ICommand PptNextPageCmd { get; private set; }

        /// <summary>
        /// 展示右侧PPT缩略图的Command
        /// </summary>
        public ICommand ShowThumbnailCmd { get; private set; }

        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public OperatingViewModel(OfficeViewMainWin officeViewMainWin, string tempFolder)
        {
            // The temporary folder is where InitThumbnailList exports slide images when a
            // PowerPoint document is opened.
            this._tempFolder = tempFolder;
            this.OfficeViewMainWin = officeViewMainWin;

            // 右键关闭窗口，点击关闭按钮统一触发Closing
            this.OfficeViewMainWin.Closing += this.OfficeViewMainWinOnClosing;
            // The toolbar click on the window properties restores the window after SwitchOpr has
            // minimized and hidden it; see WindowPropertiesOnClick.
            this.OfficeViewMainWin.WindowProperties.Click += this.WindowPropertiesOnClick;

            this.OperatingModel = new OperatingModel();

            this.InitAnnotationInkCanvas();
            this.InitCommands();
            // The list starts empty and only gets slots when PptSlide starts a slideshow; until
            // then every index check against Count fails and no strokes are stored per page.
            this.StrokeCollection = new List<StrokeCollection>();

            // Each navigation action stops and restarts this timer, so the navigation buttons fade
            // only after 10 seconds with no navigation.
            this._hiddenNaviBtnTimer = new DispatcherTimer();
            this._hiddenNaviBtnTimer.Tick += this.hiddenNaviBtnTimer_Tick;
            this._hiddenNaviBtnTimer.Interval = TimeSpan.FromSeconds(10);

            // OfficeOpened starts this timer instead of starting the slideshow directly, so the
            // show begins half a second after the open callback; the tick stops the timer so it
            // fires once.
            this._startPlaySlidetimer = new DispatcherTimer();
            this._startPlaySlidetimer.Tick += this.startPlaySlidetimer_Tick;
            this._startPlaySlidetimer.Interval = TimeSpan.FromMilliseconds(500);
        }

        /// <summary>
        /// 关联批注的InkCanvas
        /// </summary>
        private void InitAnnotationInkCanvas()
        {
            // This replaces the canvas made by the field initializer; all later code reaches the
            // canvas through the AnnotationInkCanvas property.
            this.AnnotationInkCanvas = new InkCanvas();
            // The pack URI is built from the running assembly's name, so the image must be a
            // resource of this assembly at Resources/AnnotationBack.png; at opacity 0.1 the
            // document stays visible through it.
            var imageBrush = new ImageBrush(
            new BitmapImage(
                new Uri(
                    string.Format(
                        "pack://application:,,,/{0};component/{1}",
                        this.GetType().Assembly.GetName().Name,
                        "Resources/AnnotationBack.png")))) { Opacity = 0.1 };
            this.AnnotationInkCanvas.Background = imageBrush;

            // 默认为鼠标模式，不显示批注画布
            this.AnnotationInkCanvas.Visibility = Visibility.Hidden;
            // Passing true for handledEventsToo makes the handler run even after the InkCanvas has
            // marked the left button press handled while starting a stroke.
            this.AnnotationInkCanvas.AddHandler(
                UIElement.MouseLeftButtonDownEvent,
                new MouseButtonEventHandler(this.AnnotationInkCanvas_MouseLeftButtonDown),
                true);

            // 初始化笔的样式（大小、颜色）
            this.AnnotationInkCanvas.DefaultDrawingAttributes.Width = 3;
            this.AnnotationInkCanvas.DefaultDrawingAttributes.Height = 3;
            this.AnnotationInkCanvas.DefaultDrawingAttributes.Color =
                (Color)ColorConverter.ConvertFromString("#ff1c0e");
        }

        #region AnnotationInkCanvasEvent

        /// <summary>
        /// InkCanvas左键按下
        /// </summary>
        private void AnnotationInkCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Only single clicks count; the second press of a double click arrives with
                // ClickCount 2 and is ignored.
                if (e.ClickCount == 1)
                {
                    // 批注是播放ppt时的特殊需求
                    if (this.OperatingModel.IsPptSliding)
                    {
                        // Outside a slideshow a press only inks; during one it also brings back
                        // the navigation buttons and hides the bottom toolbar.
                        this.OperatingModel.NavigationBtnVisibility = Visibility.Visible;
                        DocumentManager.RaiseHiddenBottomToolBar();

                        // 要拿到控制权，否则由于非官方所设，点击右侧缩略图后缩略图不会消失
                        this.OperatingModel.PptThumbnailVisibility = Visibility.Collapsed;
                    }
                }
            }
            catch (Exception exception)
            {
                // Errors are only logged, so an exception here does not propagate into the input
                // event.
                Log.Error(exception);
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// 初始化Command
        /// </summary>
        private void InitCommands()
        {
            // Only NorPenCmd and ShowThumbnailCmd take a parameter: the pen needs the OperateView
            // whose scroll viewer will host the canvas, and the thumbnail command needs the side
            // tag.
            this.MouseModeCmd = new DelegateCommand(this.MouseModeOpr);
            this.PptSlideModeCmd = new DelegateCommand(this.PptSlideModeOpr);
            this.NorPenCmd = new DelegateCommand<OperateView>(this.NorPenOpr);
            this.EraserCmd = new DelegateCommand(this.EraserOpr);
            this.SaveCmd = new DelegateCommand(this.SaveOpr);
            this.SwitchCmd = new DelegateCommand(this.SwitchOpr);
            this.DocumentCloseCmd = new DelegateCommand(this.DocumentCloseOpr);
            this.ShowToolBarCmd = new DelegateCommand(this.ShowToolBarOpr);
            this.PptPrePageCmd = new DelegateCommand(this.PptPrePageOpr);
            this.PptNextPageCmd = new DelegateCommand(this.PptNextPageOpr);
            this.ShowThumbnailCmd = new DelegateCommand<object>(this.ShowThumbnailOpr);
        }

        /// <summary>
        /// ppt右侧缩略图控制
        /// </summary>
        /// <param name="targetTag"></param>
        private void ShowThumbnailOpr(object targetTag)
        {
            // Any thumbnail click counts as activity: full opacity and a 10-second fade timer
            // restarted from zero.
            this.OperatingModel.NavigationBtnOpacity = 1;
            this._hiddenNaviBtnTimer.Stop();
            this._hiddenNaviBtnTimer.Start();

            // 弹出左侧缩略图，而同时右侧缩略图是打开状态
            if (targetTag.Equals("Left"))
            {
                // The panel cycles per side: clicking the side it is shown on hides it, clicking
                // the other side moves it there, and clicking while collapsed shows it on the
                // clicked side. For example, a panel visible at Right plus a Left click is visible
                // at Left, and a second Left click collapses it.
                if (this.OperatingModel.PptThumbnailVisibility == Visibility.Visible)
                {
                    if (this.OperatingModel.PptThumbnailHorizontalAlignment == HorizontalAlignment.Left)
                    {
                        this.OperatingModel.PptThumbnailVisibility = Visibility.Collapsed;
                    }
                    else if (this.OperatingModel.PptThumbnailHorizontalAlignment == HorizontalAlignment.Right)
                    {
                        this.OperatingModel.PptThumbnailHorizontalAlignment = HorizontalAlignment.Left;
                    }
                }
                else if (this.OperatingModel.PptThumbnailVisibility == Visibility.Collapsed)
                {
                    this.OperatingModel.PptThumbnailVisibility = Visibility.Visible;
                    this.OperatingModel.PptThumbnailHorizontalAlignment = HorizontalAlignment.Left;
                }
            }
            else
            {
                // Any tag other than "Left" is handled as the right side; a Hidden visibility
                // matches no branch on either side, so the panel stays as it is.
                if (this.OperatingModel.PptThumbnailVisibility == Visibility.Visible
                    && this.OperatingModel.PptThumbnailHorizontalAlignment == HorizontalAlignment.Right)
                {
                    this.OperatingModel.PptThumbnailVisibility = Visibility.Collapsed;
                }
                else if (this.OperatingModel.PptThumbnailVisibility == Visibility.Visible
                         && this.OperatingModel.PptThumbnailHorizontalAlignment == HorizontalAlignment.Left)
                {
                    this.OperatingModel.PptThumbnailHorizontalAlignment = HorizontalAlignment.Right;
                }
                else if (this.OperatingModel.PptThumbnailVisibility == Visibility.Collapsed)
                {
                    this.OperatingModel.PptThumbnailVisibility = Visibility.Visible;
                    this.OperatingModel.PptThumbnailHorizontalAlignment = HorizontalAlignment.Right;
                }
            }

            DocumentManager.RaiseHiddenBottomToolBar();
        }

        /// <summary>
        /// PPT下一页
        /// </summary>
        public void PptNextPageOpr()
        {
            // Activity resets the fade: opacity back to 1 and the 10-second timer restarted.
            this.OperatingModel.NavigationBtnOpacity = 1;
            this._hiddenNaviBtnTimer.Stop();
            this._hiddenNaviBtnTimer.Start();

            // Past the last slide the canvas is empty while CurrentPageIndex still names the last
            // slide, so saving there would overwrite that slide's notes with an empty collection.
            if (!this._isEndPlayingPage)
            {
                this.SaveStrokeCollectionOnCurrentPage();
            }

            // The canvas is cleared before the move so the old page's strokes never show on the
            // new page, including when the move ends past the last slide and no restore follows.
            this.AnnotationInkCanvas.Strokes.Clear();
            int result = this.OfficeOperater.NextPage();

            // Powerpoint 2007如果是动画效果则不会翻页保持原页码，加如下处理
            if (result == 1)
            {
                // The page actually shown is read back; if that read gives -1, the index is
                // advanced by one and clamped to TotalPageCount, e.g. 4 of 10 becomes 5 while 10
                // of 10 stays 10. Other results do not touch CurrentPageIndex here.
                var powerPointOperater = this.OfficeOperater as PowerPointOperater;
                if (powerPointOperater != null)
                {
                    int index = powerPointOperater.GetCurrentPageIndex();
                    if (index != -1)
                    {
                        this.CurrentPageIndex = index;
                    }
                    else
                    {
                        this.CurrentPageIndex = this.CurrentPageIndex < this.OperatingModel.TotalPageCount
                                                    ? this.CurrentPageIndex + 1
                                                    : this.OperatingModel.TotalPageCount;
                    }
                }
            }

            // Result 2 sets the end flag and leaves the canvas empty, so the next move skips
            // saving; any other result restores the strokes stored for the page now current.
            if (result != 2)
            {
                this.RestoreStrokeCollectionToCurrentPage();
                this._isEndPlayingPage = false;
            }
            else
            {
                this._isEndPlayingPage = true;
            }

            DocumentManager.RaiseHiddenBottomToolBar();
        }

        /// <summary>
        /// PPT上一页
        /// </summary>
        public void PptPrePageOpr()
        {
            this.OperatingModel.NavigationBtnOpacity = 1;
            this._hiddenNaviBtnTimer.Stop();
            this._hiddenNaviBtnTimer.Start();
            // As in PptNextPageOpr nothing is saved while past the end, so stepping back from the
            // end screen keeps the last slide's notes.
            if (!this._isEndPlayingPage)
            {
                this.SaveStrokeCollectionOnCurrentPage();
            }

            this.AnnotationInkCanvas.Strokes.Clear();
            int result = this.OfficeOperater.PrePage();

            // Powerpoint 2007如果是动画效果则不会翻页保持原页码，加如下处理
            if (result == 1 || result == 2)
            {
                // Here results 1 and 2 both trigger the read-back; the fallback steps back one
                // page but never below 1, e.g. 3 becomes 2 and 1 stays 1.
                var powerPointOperater = this.OfficeOperater as PowerPointOperater;
                if (powerPointOperater != null)
                {
                    int index = powerPointOperater.GetCurrentPageIndex();
                    if (index != -1)
                    {
                        this.CurrentPageIndex = index;
                    }
                    else
                    {
                        this.CurrentPageIndex = this.CurrentPageIndex > 1 ? this.CurrentPageIndex - 1 : 1;
                    }
                }
            }

            // The restore runs for every result and also clears _isEndPlayingPage, so after
            // stepping back from the end the next move saves again.
            this.RestoreStrokeCollectionToCurrentPage();
            DocumentManager.RaiseHiddenBottomToolBar();
        }

        /// <summary>
        /// 鼠标模式按钮按下后的操作
        /// </summary>
        public void MouseModeOpr()
        {
            try
            {
                // CurrentMode is a plain string that the other modes set to "Eraser" and "NorPen";
                // the hidden canvas keeps its strokes but takes no mouse input while hidden.
                this.OperatingModel.CurrentMode = "MouseMode";
                this.AnnotationInkCanvas.Visibility = Visibility.Hidden;

                // ReturnDocumentList calls this before it clears IsPptSliding, so stopping a show
                // re-enables the play button through this branch.
                if (this.OperatingModel.IsPptSliding)
                {
                    this.OperatingModel.PlayPptBtnIsEnabled = true;
                }

                DocumentManager.RaiseHiddenBottomToolBar();
            }
            catch (Exception exception)
            {
                Log.Error(exception);
            }
        }

        /// <summary>
        /// 显示工具条
        /// </summary>
        public void ShowToolBarOpr()
        {
            DocumentManager.RaiseShowBottomToolBar();
        }

        /// <summary>
        /// 文档关闭按钮按下后的操作
        /// </summary>
        public void DocumentCloseOpr()
        {
            // The null check stops calls after a close has finished, because the window reference
            // is dropped below, and _isClosing stops a nested call made while Close is still
            // running, such as one arriving through OnOfficeClosed.
            if (this.OfficeViewMainWin == null || this._isClosing)
            {
                return;
            }

            DialogService.Current.ShowLoadingDialog(
                Lang.Get("Lang.File.WaitForClosingFile"),
                60 * 60);

            try
            {
                this._isClosing = true;
                // Close raises the window's Closing event, whose handler closes the Office
                // operater before the window goes away.
                this.OfficeViewMainWin.Close();
                this.OfficeViewMainWin = null;
            }
            catch (Exception error)
            {
                Log.Error(error);
                // The reference is dropped on failure as well, so a failed close is not retried
                // through this method.
                this.OfficeViewMainWin = null;
            }
            finally
            {
                DialogService.Current.CloseLoadingDialog();
                this._isClosing = false;
            }
        }

        /// <summary>
        /// 切屏按钮按下后的操作
        /// </summary>
        public void SwitchOpr()
        {
            try
            {
                // The captured image path feeds both the picture in the ShowOfficeControl assigned
                // to WindowProperties.Thumbnail and the ThumbnailStoryBoardWin; when it is empty
                // the control gets no picture.
                string thumbnailImgPath = OfficeDocumentHelper.CaptureSaveAsImg();
                var showControl = new ShowOfficeControl();
                if (!string.IsNullOrEmpty(thumbnailImgPath))
                {
                    showControl.ThumbnailImage.Source = new BitmapImage(new Uri(thumbnailImgPath));
                }

                // Only Word, PowerPoint and Excel have an icon; any other document type leaves all
                // three hidden.
                switch (this.OfficeOperater.ActiveDocumentType)
                {
                    case OfficeDocumentType.Word:
                        showControl.WordFileTypeImage.Visibility = Visibility.Visible;
                        break;
                    case OfficeDocumentType.PowerPoint:
                        showControl.PptFileTypeImage.Visibility = Visibility.Visible;
                        break;
                    case OfficeDocumentType.Excel:
                        showControl.ExcelFileTypeImage.Visibility = Visibility.Visible;
                        break;
                }

                showControl.OfficeDocumentName.Text = Path.GetFileNameWithoutExtension(
                    this.OfficeOperater.ActiveDocumentPath);

                // The window is minimized and hidden before the animation window is shown;
                // WindowPropertiesOnClick reverses both and sets IsOfficeMaxmize back to true.
                this.OfficeViewMainWin.WindowState = WindowState.Minimized;
                this.OfficeViewMainWin.Visibility = Visibility.Hidden;

                this.OfficeViewMainWin.WindowProperties.Thumbnail = showControl;

                var thumbnailStoryBoardWin = new ThumbnailStoryBoardWin(thumbnailImgPath);
                thumbnailStoryBoardWin.Show();
                thumbnailStoryBoardWin.ScaleToThumbnail();

                this.OfficeViewMainWin.IsOfficeMaxmize = false;
            }
            catch (Exception error)
            {
                Log.Error(error);
            }
        }

        /// <summary>
        /// 保存按钮按下后的操作
        /// </summary>
        public void SaveOpr()
        {
            // 记录当前的编辑状态
            InkCanvasEditingMode inkEditingMode = this.AnnotationInkCanvas.EditingMode;
            // The window is disabled during the save and Topmost is cleared so the dialog opened
            // by SaveAsAnnotation is not kept behind it; both values are put back at the end.
            this.OfficeViewMainWin.IsEnabled = false;
            bool Is_topView = this.OfficeViewMainWin.Topmost;
            this.OfficeViewMainWin.Topmost = false;

            //如果第一次使用则转为另存为
            if (string.IsNullOrEmpty(this.OfficeOperater.SavePath))
            {
                // With no SavePath yet the Save As dialog asks for one; if the user cancels,
                // SavePath stays empty and the second check skips writing annotations and saving.
                this.SaveAsAnnotation();
            }

            //确认取消另存为或者有值则保存
            if (!string.IsNullOrEmpty(this.OfficeOperater.SavePath))
            {
                this.SaveAnnotation();
            }

            this.OfficeViewMainWin.IsEnabled = true;
            this.OfficeViewMainWin.Topmost = Is_topView;

            this.AnnotationInkCanvas.EditingMode = inkEditingMode;
        }

        /// <summary>
        /// 播放PPT按钮按下后的操作
        /// </summary>
        public void PptSlideModeOpr()
        {
            try
            {
                // One command toggles the show: when not sliding it starts it, otherwise it saves
                // the current slide's strokes and returns to the document view.
                if (!this.OperatingModel.IsPptSliding)
                {
                    // Strokes drawn before the show starts are discarded, not stored in any slot.
                    if (this.AnnotationInkCanvas != null && this.AnnotationInkCanvas.Strokes.Count > 0)
                    {
                        this.AnnotationInkCanvas.Strokes.Clear();
                    }

                    // PptSlide must run before the restore below: it sets CurrentPageIndex to 1
                    // and adds the per-slide slots, so the restore then loads slide 1's strokes if
                    // any are stored.
                    this.PptSlide();
                    this.OperatingModel.IsPptSliding = true;
                    this.OperatingModel.NavigationBtnVisibility = Visibility.Visible;
                    this.OperatingModel.NavigationBtnOpacity = 1;
                    DocumentManager.RaiseHiddenBottomToolBar();

                    this._hiddenNaviBtnTimer.Start();
                    this.OperatingModel.AnnotationBtnIsEnabled = true;
                    this.OperatingModel.SelectBtnIsEnabled = true;
                    this.RestoreStrokeCollectionToCurrentPage();
                }
                else
                {
                    // Stopping saves the current slide first so its strokes are there when the
                    // show is started again; ReturnDocumentList then hides the canvas and stops
                    // the show after a short delay.
                    this.SaveStrokeCollectionOnCurrentPage();
                    this.ReturnDocumentList();
                    this.OperatingModel.NavigationBtnVisibility = Visibility.Collapsed;
                    this.OperatingModel.PptThumbnailVisibility = Visibility.Collapsed;
                    this.OperatingModel.NavigationBtnOpacity = 0;
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception);
            }
        }

        /// <summary>
        /// 橡皮擦按钮按下后的操作
        /// </summary>
        public void EraserOpr()
        {
            try
            {
                // 计算橡皮擦尺寸
                double eraserSize = ScreenHelper.GetRelativePixel(80);
                // EraseByPoint removes only the stroke parts under the ellipse and splits the
                // strokes it crosses; the size from GetRelativePixel(80) sets both axes of the
                // ellipse.
                this.OperatingModel.CurrentMode = "Eraser";
                this.AnnotationInkCanvas.EditingMode = InkCanvasEditingMode.EraseByPoint;
                this.AnnotationInkCanvas.EraserShape = new EllipseStylusShape(eraserSize, eraserSize);
                this.AnnotationInkCanvas.Visibility = Visibility.Visible;
                this.OperatingModel.SelectBtnIsEnabled = true;
            }
            catch (Exception exception)
            {
                Log.Error(exception);
            }
        }

        /// <summary>
        /// 批注按钮按下后的操作
        /// </summary>
        /// <param name="operateWin"></param>
        public void NorPenOpr(OperateView operateWin)
        {
            try
            {
                // The canvas becomes the content of the given view's InkScrollViewer each time the
                // pen is chosen, which is why the pen command takes that view as its parameter.
                operateWin.InkScrollViewer.Content = this.AnnotationInkCanvas;
                this.OperatingModel.CurrentMode = "NorPen";
                // The pen settings popup opens on every pen click.
                operateWin.PopupNorPenSet.IsOpen = true;
                this.AnnotationInkCanvas.EditingMode = InkCanvasEditingMode.Ink;
                this.AnnotationInkCanvas.Visibility = Visibility.Visible;
                this.OperatingModel.SelectBtnIsEnabled = true;
            }
            catch (Exception exception)
            {
                Log.Error(exception);
            }
        }
        #endregion

        #region 本类调用的方法

        /// <summary>
        /// 返回文档列表
        /// </summary>
        private void ReturnDocumentList()
        {
            // Mouse mode is entered while IsPptSliding is still true, so MouseModeOpr re-enables
            // the play button; the slideshow flags are cleared only at the end of this method.
            this.MouseModeOpr();

            if (this._hiddenNaviBtnTimer.IsEnabled)
            {
                this._hiddenNaviBtnTimer.Stop();
            }

            DocumentManager.RaisePptBackingOutline();

            this.OfficeViewMainWin.Topmost = true;

            // timer防止停止播放ppt时出现鼠标滑动到底部不恢复
            var stopSlidetimer = new DispatcherTimer();
            // A new one-shot timer is created on each stop; 100 ms later its tick stops it and
            // calls StopPptSlide.
            stopSlidetimer.Tick += this.stopSlidetimer_Tick;
            stopSlidetimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            stopSlidetimer.Start();

            this.OperatingModel.IsPptSliding = false;
            this.OperatingModel.AnnotationBtnIsEnabled = false;
            this.OperatingModel.SelectBtnIsEnabled = false;
        }

        /// <summary>
        /// 停止播放PPT的Timer
        /// </summary>
        private void stopSlidetimer_Tick(object sender, EventArgs e)
        {
            // The sender is the timer created in ReturnDocumentList; stopping it makes this tick
            // run once.
            var dt = sender as DispatcherTimer;
            if (dt != null)
            {
                dt.Stop();
            }

            this.StopPptSlide();
        }

        /// <summary>
        /// PPT停止播放
        /// </summary>
        public void StopPptSlide()
        {
            // The window takes keyboard focus before PptStopSlide, the same focus steps PptSlide
            // takes before starting the show.
            this.OfficeViewMainWin.Focusable = true;
            Keyboard.Focus(this.OfficeViewMainWin);
            this.OfficeViewMainWin.Focus();

            this.OfficeOperater.PptStopSlide();
        }

        /// <summary>
        /// 打开Office文档，其中会调用打开office文档的方法
        /// </summary>
        public OfficePlayResult OpenOfficeDocument(string filename, OfficeDocumentType type)
        {
            // The framer and operater are created only on the first call; later calls go straight
            // to SetBtnVisibility and report Success without opening filename.
            if (this.OfficeOperater == null)
            {
                var officeFramer = new AxFramerControl();
                // The resize handler is hooked only when the framer is created, so it is added
                // once.
                this.OfficeViewMainWin.SizeChanged += this.documentview_SizeChanged;

                //AX控件的初始化，开始
                officeFramer.BeginInit();
                // SystemParameters gives the primary screen in device-independent units, and
                // multiplying by the DPI ratio gives device pixels for the WinForms control, e.g.
                // 720 units at 144 DPI (ratio 1.5) give 1080 pixels.
                officeFramer.Height = (int)(SystemParameters.PrimaryScreenHeight * GetDpiRatio());
                officeFramer.Width = (int)(SystemParameters.PrimaryScreenWidth * GetDpiRatio());

                //　向FormsHost控件添加AxFramerControl控件
                this.OfficeViewMainWin.WfHost.Child = officeFramer;
                officeFramer.EndInit();

                //官方API，AX控件制定关闭界面的各种属性
                officeFramer.Menubar = false;
                officeFramer.Titlebar = false;
                // PowerPoint keeps its toolbars; the other document types hide them.
                if (!type.Equals(OfficeDocumentType.PowerPoint))
                {
                    officeFramer.Toolbars = false;
                }

                officeFramer.BorderStyle = DSOFramer.dsoBorderStyle.dsoBorderNone;

                //各个Office各类文件操作类的工厂方法
                this.OfficeOperater = OfficeOperaterFactory.GetOfficeOperater(type, officeFramer);
                // The close callback routes to DocumentCloseOpr and the open callback to
                // OfficeOpened; only the PowerPoint branch casts the operater to subscribe to
                // slide changes.
                this.OfficeOperater.OnOfficeClosed += this.OnOfficeClosed;
                this.OfficeOperater.OfficeOpenCompleted = this.OfficeOpened;
                if (type == OfficeDocumentType.PowerPoint)
                {
                    ((PowerPointOperater)this.OfficeOperater).OnPptCurrentIndexChanged += this.OnPptCurrentIndexChanged;
                }

                // office进度条
                ProgressBarHelper.ShowFileOpenProgressBar(
                    this.OfficeViewMainWin,
                    exception =>
                        {
                            // The callback ignores its argument and only sets SwitchOn, the flag
                            // OfficeOpened and the failure path below also set.
                            OfficeOpenProgressViewModel.SwitchOn = true;
                        });

                // For PowerPoint the thumbnails are built before Open; when that fails the
                // document is not opened and SetBtnVisibility is skipped.
                if (type.Equals(OfficeDocumentType.PowerPoint) && this.InitThumbnailList(filename)
                    == OfficePlayResult.InitThumbnailFailed)
                {
                    OfficeOpenProgressViewModel.SwitchOn = true;
                    return OfficePlayResult.InitThumbnailFailed;
                }

                this.OfficeOperater.Open(filename);
            }

            this.SetBtnVisibility(type);
            return OfficePlayResult.Success;
        }

        /// <summary>
        /// Ppt当前页索引改变的回调
        /// </summary>
        /// <param name="i"></param>
        private void OnPptCurrentIndexChanged(int i)
        {
            // Canvas work is marshalled to the UI thread with synchronous Invoke, so the steps
            // keep their order: save under the old index, clear, switch the index to i, restore
            // under the new one.
            Application.Current.Dispatcher.Invoke(() =>
                {
                    // The FromInner variant stores under CurrentPageIndex as it stands, without
                    // querying the operater, so the strokes go to the slot of the page being left.
                    this.SaveStrokeCollectionOnCurrentPageFromInner();
                    this.AnnotationInkCanvas.Strokes.Clear();
                });

            this.CurrentPageIndex = i;

            Application.Current.Dispatcher.Invoke(new Action(this.RestoreStrokeCollectionToCurrentPage));
        }

        /// <summary>
        /// Office关闭的回调
        /// </summary>
        private void OnOfficeClosed(object sender, OfficeClosedEventArgs e)
        {
            // Office closing on its own closes the window through the same guarded path as the
            // close button.
            this.DocumentCloseOpr();
        }

        /// <summary>
        /// 根据文件类型显示不同批注功能按钮
        /// </summary>
        private void SetBtnVisibility(OfficeDocumentType type)
        {
            // PowerPoint leaves both flags untouched here; PptSlideModeOpr enables annotation when
            // a show starts and ReturnDocumentList disables it when the show stops.
            if (type != OfficeDocumentType.PowerPoint)
            {
                this.OperatingModel.PlayPptBtnIsEnabled = false;
                this.OperatingModel.AnnotationBtnIsEnabled = true;
            }
        }

        /// <summary>
        /// 转换ppt为图片并加载到右侧的ppt缩略图ListBox中
        /// </summary>
        private OfficePlayResult InitThumbnailList(string filename)
        {
            // The thumbnail panel belongs to an OperateView owned by the main window; with none
            // owned the result is InitThumbnailFailed.
            OperateView operateView = this.OfficeViewMainWin.OwnedWindows.OfType<OperateView>().FirstOrDefault();
            if (operateView != null)
            {
                // A new list replaces any earlier one; a null export result fails, while an empty
                // list succeeds with TotalPageCount 0.
                this.OperatingModel.PptThumbnailList = new ObservableCollection<ImageButton>();
                List<string> pptExportToImage = OfficeImageConverter.PptExportToImage(filename, this._tempFolder);
                if (pptExportToImage == null)
                {
                    return OfficePlayResult.InitThumbnailFailed;
                }

                this.OperatingModel.TotalPageCount = pptExportToImage.Count;

                // Buttons are numbered from 1 so Content equals the slide number GoToPptPage
                // parses back, e.g. the third image gets Content 3 and jumps to slide 3.
                int index = 1;
                foreach (string path in pptExportToImage)
                {
                    var imageButton = new ImageButton
                                          {
                                              Content = index,
                                              Style =
                                                  (Style)operateView.ThumbnailControl.FindResource(
                                                      "ThumbImageButtonStyle"),
                                              Command =
                                                  new DelegateCommand<ImageButton>(
                                                  this.GoToPptPage)
                                          };
                    imageButton.Source = new BitmapImage(new Uri(path));
                    // The button is its own command parameter, assigned after construction because
                    // the object initializer cannot refer to the button being built.
                    imageButton.CommandParameter = imageButton;
                    this.OperatingModel.PptThumbnailList.Add(imageButton);
                    index++;
                }

                // 将转换后的图片地址信息加载到右侧缩略图
                operateView.ThumbnailControl.ThumbnaiListBox.ItemsSource = this.OperatingModel.PptThumbnailList;
                return OfficePlayResult.Success;
            }

            return OfficePlayResult.InitThumbnailFailed;
        }

        /// <summary>
        /// 添加到右侧的ppt缩略图ListBox中Command回调
        /// </summary>
        /// <param name="button"></param>
        private void GoToPptPage(ImageButton button)
        {
            int index;
            // A Content that does not parse as an integer is ignored.
            if (int.TryParse(button.Content.ToString(), out index))
            {
                this.GotoPptPageByIndex(index);
            }
        }

        /// <summary>
        /// 跳转到指定ppt页
        /// </summary>
        /// <param name="index"></param>
        public void GotoPptPageByIndex(int index)
        {
            this.OperatingModel.NavigationBtnOpacity = 1;
            this._hiddenNaviBtnTimer.Stop();
            this._hiddenNaviBtnTimer.Start();

            // This save runs whatever _isEndPlayingPage says; it first asks PowerPoint for the
            // page, and a -1 answer skips saving.
            this.SaveStrokeCollectionOnCurrentPage();
            this.AnnotationInkCanvas.Strokes.Clear();

            var powerPointOperater = this.OfficeOperater as PowerPointOperater;
            if (powerPointOperater != null)
            {
                // The page actually reached is read back, and the requested index is used when
                // PowerPoint reports -1; with a non-PowerPoint operater nothing moves and the
                // current page's strokes are restored.
                powerPointOperater.PptGotoPageByIndex(index);
                int currentPageIndex = powerPointOperater.GetCurrentPageIndex();
                if (currentPageIndex != -1)
                {
                    this.CurrentPageIndex = currentPageIndex;
                }
                else
                {
                    this.CurrentPageIndex = index;
                }
            }

            this.RestoreStrokeCollectionToCurrentPage();
        }

        /// <summary>
        /// 打开Office文档之后的操作
        /// </summary>
        private void OfficeOpened(bool isAutoPlay)
        {
            // The & operator evaluates both operands; autoplay starts only for PowerPoint with
            // isAutoPlay true, through the 500 ms timer.
            OfficeOpenProgressViewModel.SwitchOn = true;

            if (this.OfficeOperater.ActiveDocumentType.Equals(OfficeDocumentType.PowerPoint)
                & isAutoPlay)
            {
                // ppt文件根据是否自动播放开启播放模式
                this._startPlaySlidetimer.Start();
            }
        }

        /// <summary>
        /// 窗口大小发生变化时激活Office控件
        /// </summary>
        private void documentview_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Activate runs at once and again at Background priority, after the dispatcher has
            // processed pending higher-priority work from the resize; the deferred call checks
            // OfficeFramer for null first.
            this.OfficeViewMainWin.Dispatcher.BeginInvoke(
                DispatcherPriority.Background,
                new DispatcherOperationCallback(
                    delegate
                        {
                            if (this.OfficeOperater.OfficeFramer != null)
                            {
                                this.OfficeOperater.OfficeFramer.Activate();
                            }

                            return null;
                        }),
                null);

            this.OfficeOperater.OfficeFramer.Activate();
        }

        /// <summary>
        /// 获取DPI比率情况
        /// </summary>
        public static double GetDpiRatio()
        {
            // The ratio is the main window's horizontal DPI over 96, e.g. 120 DPI gives 1.25 and
            // 144 gives 1.5; with no main window it is 1.
            Window activedWind = Application.Current.MainWindow;
            if (activedWind != null)
            {
                var activedWinInterop = new WindowInteropHelper(activedWind);
                System.Drawing.Graphics hdc = System.Drawing.Graphics.FromHwnd(activedWinInterop.Handle);
                return hdc.DpiX / 96;
            }

            return 1;
        }
        #endregion

        /// <summary>
        /// 获取或设置当前页码
        /// </summary>
        public int CurrentPageIndex
        {
            get
            {
                return this._currentPageIndex;
            }

            set
            {
                // Zero is ignored, so pages are 1-based and slot 0 of StrokeCollection never
                // becomes the current page through this setter.
                if (value == 0)
                {
                    return;
                }

                int oldPage = this._currentPageIndex;
                this._currentPageIndex = value;
                // For PowerPoint each assignment, even of an unchanged value, raises
                // PptCurrentIndexChanged with the old and new page; the operater must already
                // exist because its type is read here.
                if (this.OfficeOperater.ActiveDocumentType == OfficeDocumentType.PowerPoint)
                {
                    DocumentManager.RaisePptCurrentIndexChanged(oldPage, this._currentPageIndex);
                }

                this.RaisePropertyChanged("CurrentPageIndex");
            }
        }

        /// <summary>
        /// 获取或设置批注的inkCanvas
        /// </summary>
        public InkCanvas AnnotationInkCanvas
        {
            get
            {
                return this._annotationInkCanvas;
            }

            set
            {
                this._annotationInkCanvas = value;
            }
        }

        /// <summary>
        /// Raised before the Save As dialog opens; OnSavedOfficeDocument is raised after it closes,
        /// also when the user cancels.
        /// </summary>
        internal event Action OnSavingOfficeDocument;

        internal event Action OnSavedOfficeDocument;

        #region 保存批注方法

        /// <summary>
        /// 保存批注
        /// </summary>
        private void SaveAnnotation()
        {
            //如果是PPT文档则保存该文档所有的批注
            if (this.OfficeOperater.ActiveDocumentType == OfficeDocumentType.PowerPoint)
            {
                //如果是PPT批注则加入批注集中
                // Past the last slide the canvas is empty while the page index still names the last
                // slide, so nothing is taken from it there.
                if (!this.StrokeCollection.Contains(this.AnnotationInkCanvas.Strokes)
                    && this.CurrentPageIndex < this.StrokeCollection.Count
                    && !this._isEndPlayingPage)
                {
                    // The canvas is copied into the current slot only when the index is in range,
                    // the show is not past its end and the canvas collection is not already one of
                    // the stored ones, so strokes drawn since the last page move are included in
                    // the save.
                    this.StrokeCollection[this.CurrentPageIndex] = this.AnnotationInkCanvas.Strokes.Clone();
                    this.AnnotationInkCanvas.Strokes.Clear();
                }

                //遍历保存批注集中的批注
                foreach (StrokeCollection strokes in this.StrokeCollection)
                {
                    // Each non-empty slot is drawn from a clone on a new transparent InkCanvas and
                    // turned into an image; the slot's position in the list becomes the
                    // annotation's page index, e.g. position 3 is inserted for page 3.
                    if (strokes.Count > 0)
                    {
                        DocumentAnnotationInfo documentAnnotationInfo = OfficeDocumentHelper.SaveAnnotationImg(
                            new InkCanvas
                            {
                                Background = new SolidColorBrush(Colors.Transparent),
                                Strokes = strokes.Clone()
                            });
                        if (documentAnnotationInfo != null)
                        {
                            documentAnnotationInfo.CurrentPageIndex = this.StrokeCollection.IndexOf(strokes);
                            this.OfficeOperater.InsertAnnotation(documentAnnotationInfo, false);
                        }

                        // Slots are emptied once written, so a later save does not insert the same
                        // strokes again.
                        strokes.Clear();
                    }
                }
            }
            else
            {
                //其它文件则保存当前页的批注
                DocumentAnnotationInfo documentAnnotationInfo =
                    OfficeDocumentHelper.SaveAnnotationImg(this.AnnotationInkCanvas);
                // Other document types have no per-page store: the visible canvas itself is
                // rendered, inserted and then cleared.
                if (documentAnnotationInfo != null)
                {
                    this.OfficeOperater.InsertAnnotation(documentAnnotationInfo, false);
                }

                this.AnnotationInkCanvas.Strokes.Clear();
            }

            // The document is saved after the annotation images are inserted, so they are written
            // with it.
            this.OfficeOperater.Save();
        }

        /// <summary>
        /// 点击后：
        /// 1、对于PPT文件，全部转为pptx文件
        /// 2、对于Word、Excel保留原始格式，包括xlsx，强制转换.xls、.doc为.docx格式
        /// </summary>
        private void SaveAsAnnotation()
        {
            //根据文件后缀分类设置文件过滤栏
            string orginalExt = Path.GetExtension(this.OfficeOperater.OfficeFramer.DocumentFullName);
            // The filter follows the original extension; Path.GetExtension keeps its case, so an
            // upper-case extension such as .PPT matches no case and the dialog gets an empty
            // filter.
            string filter = string.Empty;
            var saveFileDialog = new SaveFileDialog();
            switch (orginalExt)
            {
                case ".ppt":
                case ".pptx":
                    filter = "Office Format files(*.ppt,*.pptx)|*.ppt;*.pptx";
                    break;
                case ".doc":
                case ".docx":
                    filter = "Office Format files(*.doc,*.docx)|*.doc;*.docx";
                    break;
                case ".xls":
                case ".xlsx":
                    // With a newer Office only .xlsx is offered for spreadsheets; otherwise both
                    // formats are offered.
                    filter = this.IsNewOfficeInstall() ? "Office Format files(*.xlsx)|*.xlsx" : "Office Format files(*.xls,*.xlsx)|*.xls;*.xlsx";
                    break;
            }

            if (this.OnSavingOfficeDocument != null)
            {
                this.OnSavingOfficeDocument();
            }

            // Office2007 不兼容原始老excel格式，强制存储为新格式
            if (this.IsNewOfficeInstall()
                && this.OfficeOperater.ActiveDocumentType == OfficeDocumentType.Excel
                && orginalExt.Equals(".xls"))
            {
                // Appending x suggests the new format, e.g. Book.xls becomes Book.xlsx.
                saveFileDialog.FileName = Path.GetFileName(this.OfficeOperater.OfficeFramer.DocumentFullName) + "x";
            }
            else
            {
                saveFileDialog.FileName = Path.GetFileName(this.OfficeOperater.OfficeFramer.DocumentFullName);
            }

            // 设置文件过滤
            saveFileDialog.Filter = filter;
            if (DialogResult.OK == saveFileDialog.ShowDialog())
            {
                if (saveFileDialog.FileName != null)
                {
                    // Office2007 不兼容原始老excel格式，强制存储为新格式
                    if (this.IsNewOfficeInstall()
                        && this.OfficeOperater.ActiveDocumentType == OfficeDocumentType.Excel
                        && !Path.GetExtension(saveFileDialog.FileName).Equals(".xlsx"))
                    {
                        // A chosen name without the .xlsx extension gets it appended to the whole
                        // lower-cased path, e.g. C:\Data\Book.xls becomes c:\data\book.xls.xlsx;
                        // any other path is only lower-cased.
                        this.OfficeOperater.SavePath = saveFileDialog.FileName.ToLower() + ".xlsx";
                    }
                    else
                    {
                        this.OfficeOperater.SavePath = saveFileDialog.FileName.ToLower();
                    }
                }

                // IsSaveAs is set only when the dialog returns OK; on cancel SavePath keeps its
                // earlier value.
                this.OfficeOperater.IsSaveAs = true;
            }

            // 通知另存为结束
            if (this.OnSavedOfficeDocument != null)
            {
                this.OnSavedOfficeDocument();
            }
        }

        /// <summary>
        /// 检查是否安装了Office2007及以上版本
        /// </summary>
        private bool IsNewOfficeInstall()
        {
            // The version string must equal one of the three values exactly; any other string,
            // including a different case, counts as an older Office.
            if (this.OfficeOperater.OfficeVersion.Equals("office2007")
                || this.OfficeOperater.OfficeVersion.Equals("office2010")
                || this.OfficeOperater.OfficeVersion.Equals("office2013"))
            {
                return true;
            }

            return false;
        }
        #endregion

        /// <summary>
        /// Office窗口单击还原按钮后的操作
        /// </summary>
        private void WindowPropertiesOnClick(object sender, WindowToolBarClickEventArgs e)
        {
            // 还原并显示wpf窗体
            this.OfficeViewMainWin.WindowState = WindowState.Maximized;
            // This reverses SwitchOpr: the window is maximized and shown again before the Office
            // control is refreshed.
            this.OfficeViewMainWin.Visibility = Visibility.Visible;

            // 刷新Office控件
            this.OfficeOperater.Refresh();

            // 不需要再次触发.
            e.Handled = true;
            this.OfficeViewMainWin.IsOfficeMaxmize = true;
        }

        /// <summary>
        /// office窗体的closing事件
        /// </summary>
        private void OfficeViewMainWinOnClosing(object sender, CancelEventArgs cancelEventArgs)
        {
            // SwitchOn is forced true on close, as on open completion and open failure; the
            // Closing event is never cancelled here.
            if (!OfficeOpenProgressViewModel.SwitchOn)
            {
                OfficeOpenProgressViewModel.SwitchOn = true;
            }

            // The operater is closed while the window is still closing, so the Office control is
            // shut down before the window goes away.
            this.CloseOfficeOperater();
        }

        /// <summary>
        /// 播放ppt的timer工作并重置
        /// </summary>
        private void startPlaySlidetimer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes the timer fire once; PptSlideModeOpr toggles, so it starts the
            // show only if none is running.
            this._startPlaySlidetimer.Stop();
            this.PptSlideModeOpr();
        }

        /// <summary>
        /// 淡化导航按钮的timer
        /// </summary>
        private void hiddenNaviBtnTimer_Tick(object sender, EventArgs e)
        {
            // The buttons fade to 0.3 opacity rather than disappearing; the next navigation action
            // sets them back to 1 and restarts the timer.
            this._hiddenNaviBtnTimer.Stop();
            this.OperatingModel.NavigationBtnOpacity = 0.3;
        }

        /// <summary>
        /// PPT播放效果的设置，包括调用移动鼠标，获取批注等信息
        /// </summary>
        private void PptSlide()
        {
            try
            {
                if (this.OfficeViewMainWin == null)
                {
                    return;
                }

                // The window takes keyboard focus, then the cursor is moved near the window center
                // and clicked there before PptSlide is called, and the earlier position is put
                // back afterwards.
                this.OfficeViewMainWin.Focusable = true;
                Keyboard.Focus(this.OfficeViewMainWin);
                this.OfficeViewMainWin.Focus();
                Point mousePos = Mouse.GetPosition(this.OfficeViewMainWin);

                //parentWindow.ActualWidth/2不能满足推荐分辨率窗体显示全部，考虑窗体边距，减5
                Point center =
                    this.OfficeViewMainWin.PointToScreen(
                        new Point(this.OfficeViewMainWin.ActualWidth / 2, this.OfficeViewMainWin.ActualHeight / 2));
                MouseOperater.SetCursorPos((int)center.X - 5, (int)center.Y - 5);

                // 左键按下并抬起
                MouseOperater.Mouse_event(6, 0, 0, 0, 0);

                this.OfficeOperater.PptSlide();
                MouseOperater.SetCursorPos((int)mousePos.X, (int)mousePos.Y);

                // 缓存Ppt批注
                if (this.OfficeOperater is PowerPointOperater)
                {
                    int pptPageCount = (this.OfficeOperater as PowerPointOperater).PptPageCount;
                    // The view model and the operater both start at slide 1; this assignment also
                    // raises PptCurrentIndexChanged through the setter.
                    this.CurrentPageIndex = 1;
                    this.OfficeOperater.CurrentIndex = 1;
                    // Slots 0 through pptPageCount are added, one more than the slide count so a
                    // 1-based page number indexes its own slot, e.g. 10 slides give 11 slots with
                    // indices 0 to 10. Slots are appended on each start, after any already in the
                    // list.
                    for (int i = 0; i <= pptPageCount; i++)
                    {
                        this.StrokeCollection.Add(new StrokeCollection());
                    }
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception);
            }
        }

        /// <summary>
        /// 关闭Office文件
        /// </summary>
        private void CloseOfficeOperater()
        {
            try
            {
                if (this.OfficeOperater == null)
                {
                    return;
                }

                // The operater is closed before the thumbnails are released.
                this.OfficeOperater.Close();

                // 处理大文件需要时间清除
                this.OperatingModel.PptThumbnailList.ForEach(
                    x =>
                        {
                            // Clearing each Source drops the button's reference to its slide image
                            // so the image can be collected.
                            x.Source = null;
                            x.UpdateLayout();
                        });

                // 1. 该处常驻内存 320+M
                GC.Collect();
                // WaitForPendingFinalizers lets finalizers run between two collections, so objects
                // freed by those finalizers are reclaimed by the second Collect.
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
            catch (Exception exception)
            {
                Log.Error(exception);
            }
        }

        /// <summary>
        /// 批注InkCanvas恢复当前页的批注
        /// </summary>
        private void RestoreStrokeCollectionToCurrentPage()
        {
            // A slide is shown again, so the show has left its end screen and the next move saves
            // its notes.
            this._isEndPlayingPage = false;
            try
            {
                if (this.StrokeCollection == null)
                {
                    return;
                }

                // The canvas gets a clone, so drawing on it does not change the stored slot until
                // the next save; an out-of-range index or an empty slot leaves the canvas as it
                // is, which is why callers clear it first.
                if (this.CurrentPageIndex < this.StrokeCollection.Count
                    && this.StrokeCollection[this.CurrentPageIndex].Count > 0)
                {
                    this.AnnotationInkCanvas.Strokes = this.StrokeCollection[this.CurrentPageIndex].Clone();
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception);
            }
        }

        /// <summary>
        /// 保存当前InkCanvas批注信息到当前页的StrokeCollection内存中
        /// </summary>
        private void SaveStrokeCollectionOnCurrentPageFromInner()
        {
            // Unlike SaveStrokeCollectionOnCurrentPage this does not ask PowerPoint for the page;
            // an empty canvas replaces the slot with a new empty collection and an out-of-range
            // index changes nothing.
            if (this.AnnotationInkCanvas.Strokes.Count > 0 && this.CurrentPageIndex < this.StrokeCollection.Count)
            {
                this.StrokeCollection[this.CurrentPageIndex] = this.AnnotationInkCanvas.Strokes.Clone();
            }
            else if (this.AnnotationInkCanvas.Strokes.Count == 0 && this.CurrentPageIndex < this.StrokeCollection.Count)
            {
                // 批注被清空时同步清空当前页的StrokeCollection
                this.StrokeCollection[this.CurrentPageIndex] = new StrokeCollection();
            }
        }

        /// <summary>
        /// 保存当前批注InkCanvas信息到当前页的StrokeCollection内存中
        /// </summary>
        private void SaveStrokeCollectionOnCurrentPage()
        {
            try
            {
                // For PowerPoint the current page is read from the operater first, and a -1 answer
                // returns without saving; other operaters use CurrentPageIndex as it is.
                var powerPointOperater = this.OfficeOperater as PowerPointOperater;
                if (powerPointOperater != null)
                {
                    int index = powerPointOperater.GetCurrentPageIndex();
                    if (index != -1)
                    {
                        this.CurrentPageIndex = index;
                    }
                    else
                    {
                        return;
                    }
                }

                if (this.AnnotationInkCanvas.Strokes.Count > 0 && this.CurrentPageIndex < this.StrokeCollection.Count)
                {
                    // A clone is stored so later edits on the canvas do not change the slot, e.g.
                    // page 4 with 3 strokes gets its own copy of those 3 strokes in slot 4.
                    this.StrokeCollection[this.CurrentPageIndex] = this.AnnotationInkCanvas.Strokes.Clone();
                }
                else if (this.AnnotationInkCanvas.Strokes.Count == 0
                         && this.CurrentPageIndex < this.StrokeCollection.Count)
                {
                    // 批注被清空时同步清空当前页的StrokeCollection
                    this.StrokeCollection[this.CurrentPageIndex] = new StrokeCollection();
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception);
            }
        }
    }
}
