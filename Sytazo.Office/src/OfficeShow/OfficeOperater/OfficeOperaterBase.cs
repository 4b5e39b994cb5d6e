/*
 * Shared base for operators that each host one Office document in a framer control. The
 * constructor subscribes to the control's opened event, and Open picks a ProgID and flag for each
 * document type. The opened handler raises the shared open count for the type, notifies
 * OfficeOpenCompleted and schedules a refresh. Close raises OnOfficeClosed, then closes the hosted
 * document on the WPF dispatcher thread and forces garbage collection. Subclasses supply paging,
 * annotation and saving, and callers set SavePath and IsSaveAs for their Save implementations to
 * use.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using AxDSOFramer;
using Sytazo.IO;
using Sytazo.Office.OfficeShow.Mode;
using Sytazo.Office.Util;
using Sytazo.Windows.Threading;
using System.Windows;
using System.Windows.Forms;
using IOPath = System.IO.Path;

namespace Sytazo.Office.OfficeShow.OfficeOperater
{
    internal abstract partial class OfficeOperaterBase   
    {
        //用于SaveAs的路径
        public string SavePath;
        //是否进行了另存文件，另存为或者标注保存需要置为true
        public bool IsSaveAs;
        //文档激活的类型
        public OfficeDocumentType ActiveDocumentType
        {
            get;
            protected set;
        }
        //打开的文件
        public string ActiveDocumentPath
        {
            get;
            set;
        }

        //当前Office版本信息
        public string OfficeVersion;

        //当前界面显示的index    
        public int CurrentIndex;

        //ppt的切页事件
        public EventHandler<PptSlideChangedEventArgs> OnPptSlideChanged;

        //Office关闭的事件
        public EventHandler<OfficeClosedEventArgs> OnOfficeClosed;

        public OfficeOpenCompletedHandler OfficeOpenCompleted;

        //承载文档的Office控件
        public AxFramerControl OfficeFramer { get; private set; }

        protected OfficeOperaterBase(OfficeDocumentType type, AxFramerControl framer)
        {
            ActiveDocumentType = type;
            OfficeFramer = framer;
            // Each operator's DocumentOpened override therefore runs for the documents its framer
            // opens, including those opened by Open below.
            OfficeFramer.OnDocumentOpened += DocumentOpened;
        }

       
        public virtual void Open(string filename)
        {
            try
            {
                // A type outside the three cases opens nothing, but ActiveDocumentPath is still
                // set.
                switch (ActiveDocumentType)
                {
                    case OfficeDocumentType.Excel:
                        OfficeFramer.Open(filename, false, "Excel.Sheet", "", "");
                        break;
                    case OfficeDocumentType.Word:
                        //word文档激活文档打开多一次,放在viewmodel中处理
                        OfficeFramer.Open(filename, true, "Word.Document", "", "");
                        break;
                    case OfficeDocumentType.PowerPoint:
                        //PPT文档不激活文档不能打开
                        OfficeFramer.Open(filename, true, "PowerPoint.Show", "", "");
                        break;
                }
                // The path is recorded only when the framer's Open returns normally. A logged
                // general failure keeps the previous path.
                ActiveDocumentPath = filename;
            }
            catch (ArgumentException ex)
            {
                // Argument and out-of-memory failures are rethrown as new exceptions of the same
                // type, with the original exception text and a hint in the message. Every other
                // exception is only logged, so the caller sees no failure.
                throw new ArgumentException(ex + "      在安装过Office，卸载后未卸载干净会出现此异常 ");
            }
            catch (OutOfMemoryException ex)
            {
                throw new OutOfMemoryException(ex + "        当打开由excel2003，2010，2013生成的xls时可能会打开失败并抛出此错误 ");
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        protected virtual void DocumentOpened(object sender, _DFramerCtlEvents_OnDocumentOpenedEvent e)
        {
            // Counted per document type in the shared context; each subclass's Close lowers the
            // same entry.
            OfficeOperaterContext.OpenDocumentCount[ActiveDocumentType] ++;
            if (OfficeOpenCompleted != null)
            {
                // The callback receives the current auto-play flag, which is then set back to
                // true. A false value set before an open, as PptStopSlide does, therefore applies
                // to that one open only.
                OfficeOpenCompleted(DocumentManager.IsAutoPlay);
                DocumentManager.IsAutoPlay = true;
            }
            Refresh();
        }

        public virtual void Close()
        {
            try
            {
                if (OnOfficeClosed != null)
                {
                    // Listeners are notified before the document closes, while ActiveDocumentPath
                    // still holds its path.
                    OnOfficeClosed(this, new OfficeClosedEventArgs(ActiveDocumentPath));
                }
                // Invoke runs the close on the WPF application's dispatcher thread and blocks the
                // caller until it finishes.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        // A presentation is closed explicitly before the framer closes. For Word
                        // and Excel the cast gives null, and only the framer is closed.
                        var ppt = OfficeFramer.ActiveDocument as Microsoft.Office.Interop.PowerPoint.Presentation;
                        if (ppt != null)
                        {
                            ppt.Close();
                        }
                        CloseInner();
                    }
                    catch (COMException ex)
                    {
                        Log.Error(ex);
                        // After a COM failure the framer is still closed; any other exception
                        // skips CloseInner and is only logged.
                        CloseInner();
                    }
                    catch (Exception exception)
                    {
                        Log.Error(exception);
                    }
                });
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }
        
        private void CloseInner()
        {
            OfficeFramer.Close();
            //由于Officecontrol设置了并发属性，线程获取到主进程的某些内存，需要进行回收，否则可能会导致主线程无法结束，主线程需要等待子线程完成
            GC.Collect();
            // Collecting, waiting for finalizers and collecting again lets the second pass reclaim
            // objects that were released only when their finalizers ran.
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        public virtual void Save()
        {
        }

        public virtual void SaveForOffice07()
        {
            try
            {
                switch (ActiveDocumentType)
                {
                    case OfficeDocumentType.Word:
                        var document = OfficeFramer.ActiveDocument as Microsoft.Office.Interop.Word.Document;
                        if (document != null)
                        {
                            // The extension check is case-insensitive: REPORT.DOC is written in
                            // the legacy Word format, and any other path in the default format.
                            document.SaveAs(SavePath,
                                            SavePath.ToLower().EndsWith(".doc")
                                                ? Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatDocument
                                                : Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatDocumentDefault);
                        }
                        break;
                    default:
                        
                        // Types other than Word return without writing anything.
                        return;
                }
            }
            catch (COMException ex)
            {
                Log.Error(ex);
                // Rethrown so that the caller's Save can log it and clear SavePath.
                throw;
            }
        }

        //截取数字
        public static decimal GetNumber(string str)
        {
            // A null or empty string yields 0.
            decimal result = 0;
            if (!string.IsNullOrEmpty(str))
            {
                //正则替换非数字
                str = Regex.Replace(str, @"[^\d.\d]", "");
                if (Regex.IsMatch(str, @"^[+-]?\d*[.]?\d*$"))
                {
                    decimal.TryParse(str, out result);
                }
            }
            return result;
        }

        public void Refresh()
        {
            try
            {
                // Activate, Select and Refresh are handed to DispatcherTask.Start with the value
                // 100 rather than run inline; DocumentOpened calls this after each open.
                DispatcherTask.Start(100, () =>
                {
                    OfficeFramer.Activate();
                    OfficeFramer.Select();
                    OfficeFramer.Refresh();
                });

            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        protected string GetProcessName()
        {
            return OfficeDocumentHelper.GetProcessName(ActiveDocumentType);
        }

        /// <summary>
        /// 插入批注
        /// </summary>
        /// <returns></returns>
        public abstract OfficePlayResult InsertAnnotation(DocumentAnnotationInfo model, bool isSave);

        /// <summary>
        /// 上一页
        /// </summary>
        /// <returns></returns>
        public abstract int PrePage();

        /// <summary>
        /// 下一页
        /// </summary>
        /// <returns></returns>
        public abstract int NextPage();

        /// <summary>
        /// 获取当前页码index
        /// </summary>
        /// <returns></returns>
        public virtual int GetCurrentPageIndex()
        {
            // -1 means no page index. The PowerPoint operator overrides this with its tracked
            // index.
            return -1;
        }


        /// <summary>
        /// Ppt开始播放
        /// </summary>
        public virtual void PptSlide()
        {
            //默认实现
        }

        public virtual void PptStopSlide()
        {
            //默认实现
        }

        /// <summary>
        /// The PowerPoint operator calls this after changing CurrentIndex, so listeners receive the
        /// new index.
        /// </summary>
        protected void RaisePPTSlideChanged(int index)
        {
            if (OnPptSlideChanged != null)
            {
                OnPptSlideChanged(this, new PptSlideChangedEventArgs(index));
            }
        }
    }
}
