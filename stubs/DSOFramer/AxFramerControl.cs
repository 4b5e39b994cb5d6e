// Stand-in for the DSOFramer ActiveX control (AxDSOFramer.AxFramerControl, wrapped for WinForms by aximp), which
// hosts an Office document inside a window. With no control and no Office here it is a plain WinForms control
// that shows nothing: opening or saving a document fails the way COM does when no Office server is registered,
// so the viewer window stays empty and the callers log the failure.
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DSOFramer
{
    public enum dsoBorderStyle
    {
        dsoBorderNone
    }
}

namespace AxDSOFramer
{
    public class _DFramerCtlEvents_OnDocumentOpenedEvent
    {
    }

    public delegate void _DFramerCtlEvents_OnDocumentOpenedEventHandler(object sender, _DFramerCtlEvents_OnDocumentOpenedEvent e);

    public class AxFramerControl : Control, ISupportInitialize
    {
        public event _DFramerCtlEvents_OnDocumentOpenedEventHandler OnDocumentOpened;

        public object ActiveDocument { get; }

        public bool IsDirty { get; }

        public string DocumentFullName { get; }

        public bool Menubar { get; set; }

        public bool Titlebar { get; set; }

        public bool Toolbars { get; set; }

        public DSOFramer.dsoBorderStyle BorderStyle { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public void Open(object document, object readOnly, object progId, object webUsername, object webPassword)
        {
            throw new COMException(string.Format("No Office server is registered for {0}.", progId), unchecked((int)0x80040154));
        }

        public void Save(object saveAsDocument, object overwriteExisting, object webUsername, object webPassword)
        {
            throw new COMException("No document is open.", unchecked((int)0x80040154));
        }

        public void Close()
        {
        }

        public void Activate()
        {
        }
    }
}
