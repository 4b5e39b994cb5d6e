/*
 * Drives a PowerPoint presentation in the framer control and tracks its own slide index in
 * CurrentIndex. On open it records the slide count and subscribes to the application's slide-show
 * slide event. The paging methods move the running show, update CurrentIndex by their own rules
 * and raise the base slide-changed event, while a flag keeps the slide handler from also acting on
 * those moves. Annotations are mapped from screen pixels to slide points on the assumption that
 * the show fills the primary screen with centred bars. Closing lowers the shared PowerPoint count
 * and, at zero, kills the process named for the type.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using AxDSOFramer;
using Sytazo.IO;
using Sytazo.Office.OfficeShow.Mode;
using Sytazo.Office.Util;
using Sytazo.Windows.Input;
using Sytazo.Windows;
using Sytazo.Windows.Threading;
using MsOffice = Microsoft.Office.Core;

namespace Sytazo.Office.OfficeShow.OfficeOperater.PowerPoint
{
    using PowerPoint = Microsoft.Office.Interop.PowerPoint;

    class PowerPointOperater : OfficeOperaterBase
    {
        private PowerPoint.Presentation _pptPresentation;

        private PowerPoint.Application _pptApp;

        /// <summary>
        /// 由内部处理PPT的切换事件
        /// </summary>
        private bool _isIndexChangedFromInner;

        /// <summary>
        /// Raised with the show's position by the slide event handler, but not for slide events
        /// that arrive while a paging method has cleared the flag.
        /// </summary>
        internal event Action<int> OnPptCurrentIndexChanged;

        /// <summary>
        /// Read once in DocumentOpened. The paging methods compare show positions against it to
        /// detect the end-of-show position.
        /// </summary>
        public int PptPageCount;
        
        public PowerPointOperater(AxFramerControl framer)
            : base(OfficeDocumentType.PowerPoint, framer)
        {
            // Starting true means slide events are forwarded until a paging method clears the
            // flag.
            _isIndexChangedFromInner = true;
        }
        
        /// <summary>
        /// Like the Word and Excel operators, the opened presentation is taken from the framer. Its slide count
        /// and the show's slide event are what the paging below relies on.
        /// </summary>
        protected override void DocumentOpened(object sender, _DFramerCtlEvents_OnDocumentOpenedEvent e)
        {
            base.DocumentOpened(sender, e);
            var control = sender as AxFramerControl;
            // A sender that is not a framer, or a document that is not a presentation, leaves the
            // field null, so the slide count and event subscription are skipped.
            _pptPresentation = control == null ? null : control.ActiveDocument as PowerPoint.Presentation;
            if (_pptPresentation != null)
            {
                PptPageCount = _pptPresentation.Slides.Count;
                _pptApp = _pptPresentation.Application;
                _pptApp.SlideShowNextSlide += ApplicationOnSlideShowNextSlide;
            }
        }

        public override void Save()
        {
            try
            {
                // An unchanged presentation is written only when IsSaveAs forces it.
                if (OfficeFramer.IsDirty || IsSaveAs)
                {
                    OfficeFramer.Save(SavePath, true, null, null);
                    // Reset only after a successful save, so a failure leaves the save-as pending.
                    IsSaveAs = false;
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
                // A failed save drops the path, so the next Save asks for one again.
                SavePath = null;
            }
        }

        private void ApplicationOnSlideShowNextSlide(PowerPoint.SlideShowWindow wn)
        {
            // CurrentIndex is updated only when a subscriber exists and the flag is set.
            if (OnPptCurrentIndexChanged != null && _isIndexChangedFromInner)
            {
                try
                {
                    CurrentIndex = wn.View.CurrentShowPosition;
                    OnPptCurrentIndexChanged(CurrentIndex);
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }
            }

            // The flag is set to true on every call, so clearing it suppresses at most the next
            // event.
            _isIndexChangedFromInner = true;
        }

        public override void Close()
        {
            base.Close();
            // Runs after the base close, so the count is lowered once the framer has closed.
            ResetPptContext();
        }

        private void ResetPptContext()
        {
            OfficeOperaterContext.OpenDocumentCount[OfficeDocumentType.PowerPoint]--;
            var pptCount = OfficeOperaterContext.OpenDocumentCount[OfficeDocumentType.PowerPoint];
            if (pptCount == 0)
            {
                // Unlike Word and Excel, which pass the document path to a helper, PowerPoint ends
                // the process by the name for its type.
                OfficeDocumentHelper.KillProcess(GetProcessName());
            }
            // Clamped so that an extra Close cannot leave a negative count that would block the
            // zero check later.
            if (pptCount < 0)
            {
                OfficeOperaterContext.OpenDocumentCount[OfficeDocumentType.PowerPoint] = 0;
            }
        }

        public override OfficePlayResult InsertAnnotation(DocumentAnnotationInfo model, bool isSave)
        {
            try
            {
                //幻灯片长，宽
                var pptWidth = _pptPresentation.PageSetup.SlideWidth;
                var pptHeigth = _pptPresentation.PageSetup.SlideHeight;
                //计算出缩放比的系数，并将图片的位置转化为相应的幻灯片的位置
                double sreenWidth = System.Windows.SystemParameters.PrimaryScreenWidth;
                double screenHeight = System.Windows.SystemParameters.PrimaryScreenHeight;
           
                double ratio; //缩放比
                double left, top;//偏移量

                // The show keeps the slide's aspect ratio on screen. For example, a 960x540 slide
                // on a 1280x1024 screen is wider, so ratio = 1.333 and top = (1024 - 720) / 2 =
                // 152. The screen point (640, 512) then maps to (480, 270), the centre of the
                // slide.
                if ((pptWidth / pptHeigth) > (sreenWidth / screenHeight))
                {
                    ratio = sreenWidth / pptWidth;
                    left = 0;
                    top = (screenHeight - pptHeigth * ratio) / 2;

                }
                else
                {
                    ratio = screenHeight / pptHeigth;
                    left = (sreenWidth - pptWidth * ratio) / 2; //左偏移量
                    top = 0;
                }

                // A page index of 0 or less means the slide currently showing. Without a running
                // show, that lookup throws and InsertAnnotationError is returned.
                int index = model.CurrentPageIndex > 0 ? model.CurrentPageIndex :
                    _pptPresentation.SlideShowWindow.View.CurrentShowPosition;
                // Position and size are divided by the same ratio, so the picture keeps its
                // on-screen proportions on the slide; it is embedded, not linked.
                _pptPresentation.Slides[index].Shapes.AddPicture(model.FilePath, MsOffice.MsoTriState.msoFalse,
                MsOffice.MsoTriState.msoTrue,
                (float)((model.LocationX - left) / ratio),
                (float)((model.LocationY - top) / ratio),
                (float)(model.PicWidth / ratio), (float)(model.PicHeight / ratio));

                // The presentation is saved in place only when the caller asks for it.
                if (isSave)
                {
                    _pptPresentation.Save();
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
                return OfficePlayResult.InsertAnnotationError;
            }

            return OfficePlayResult.Success;
        }

        public override void PptSlide()
        {
            //模拟键盘的F5
            KeyBoardDown(0x74);
        }

        public override void PptStopSlide()
        {
            try
            {
                // If exiting fails, the document is reopened instead. Auto-play is turned off for
                // that one open, and the count is lowered first because the reopen's
                // DocumentOpened raises it again.
                _pptPresentation.SlideShowWindow.View.Exit();
            }
            catch (Exception)
            {
                DocumentManager.IsAutoPlay = false;
                ResetPptContext();
                Open(ActiveDocumentPath);
            }
        }

        //模拟键盘动作
        private void KeyBoardDown(byte keycode)
        {
            try
            {
                // The synthesized key goes to the focused window, so the framer is focused first
                // for the hosted show to receive it.
                if (!OfficeFramer.Focused)
                {
                    OfficeFramer.Focus();
                }
                // Flag 0 sends key down and flag 2 key up, so one press of the given virtual key
                // is synthesized.
                KeyboardConstaint.keybd_event(keycode, 0, 0u, (UIntPtr)0); //模拟键盘动作
                KeyboardConstaint.keybd_event(keycode, 0, 2u, (UIntPtr)0); //释放键盘
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                throw ex;
            }
        }

        public override int PrePage()
        {
            try
            {
               
                // Cleared so that a slide event arriving during the move is not forwarded, and
                // restored right after.
                _isIndexChangedFromInner = false;
                int pageLast = _pptPresentation.SlideShowWindow.View.CurrentShowPosition;
                _pptPresentation.SlideShowWindow.View.Previous();
                int pageNow = _pptPresentation.SlideShowWindow.View.CurrentShowPosition;
                _isIndexChangedFromInner = true;
                // Results are 0 when the position did not change, 1 for a normal move, 2 when
                // leaving the end-of-show position, and -1 on an exception.
                if (pageLast == pageNow)
                {
                    return 0;//播放出错
                }
                else
                {
                    // From slide 1, or from past the last slide, the index becomes PptPageCount;
                    // otherwise it drops by one, which relies on CurrentIndex already equalling
                    // pageLast. With 10 slides, from position 11 the result is CurrentIndex 10 and
                    // a return of 2; from 5 it is 4 and a return of 1.
                    if (pageLast == 1 || pageLast > PptPageCount)
                    {
                        CurrentIndex = PptPageCount;
                    }
                    else
                    {
                        CurrentIndex--;
                    }
                    RaisePPTSlideChanged(this.GetCurrentPageIndex());
                    if (pageLast > PptPageCount)
                    {
                         return 2;//重播第一页
                    }
                    else
                    {
                        return 1;//成功切换
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
                return -1;
            }
        }

        public override int NextPage()
        {
            //PPT的下一页返回值越界为PptPageCount+1,与其他的有区别，需要特殊处理
           try
            { 
                
                // Cleared for the same reason as in PrePage, so the handler does not also act on
                // this move.
                _isIndexChangedFromInner = false;
                int pageLast = _pptPresentation.SlideShowWindow.View.CurrentShowPosition;
                _pptPresentation.SlideShowWindow.View.Next();

                int pageNow = _pptPresentation.SlideShowWindow.View.CurrentShowPosition;
                _isIndexChangedFromInner = true;

                if (pageLast == pageNow)
                {
                    return 0;//播放出错
                }
                // With 10 slides, Next from slide 10 reaches position 11, the end screen, so
                // CurrentIndex becomes 0 and 2 is returned.
                if (pageNow > PptPageCount)//下一页越界，PPT需要特殊处理
                {
                    CurrentIndex = 0; RaisePPTSlideChanged(GetCurrentPageIndex()); return 2;//重播第一页
                }
                else
                {
                    // From the last slide or beyond, the index wraps to 1, as when Next leaves
                    // position 11. Otherwise it rises by one, which relies on CurrentIndex
                    // matching pageLast.
                    if (pageLast >= PptPageCount)
                    {
                        CurrentIndex = 1;
                    }
                    else
                    {
                        CurrentIndex++;
                    }
                    RaisePPTSlideChanged(GetCurrentPageIndex());
                    return 1;//成功切换
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
                return -1;
            }
        }

        public override int GetCurrentPageIndex()
        {
            try
            {
                // Returns the tracked index, not the show's live position, so it reflects the last
                // paging call or forwarded slide event.
                return CurrentIndex;   
            }
            catch (COMException ex)
            {
                Log.Error(ex);
                return -1;
            }
            catch (Exception e)
            {
                Log.Error(e);
                return -1;
            }
        }

        public void PptGotoPageByIndex(int index)
        {
            try
            {
               
                _isIndexChangedFromInner = false; 
                // msoTrue makes the target slide start from its beginning rather than resume where
                // it was left.
                _pptPresentation.SlideShowWindow.View.GotoSlide(index,MsOffice.MsoTriState.msoTrue);
                CurrentIndex = index;
                RaisePPTSlideChanged(GetCurrentPageIndex());
                _isIndexChangedFromInner = true;
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }
    }
}
