/*
 * Base for the adapters a Picture uses to show a file. Initialize stores the file, asks the
 * subclass for its presenter, then calls OnInitialized; Terminate runs OnTerminating and then
 * clears presenter and file even if that hook throws. The FileInfo setter raises OnSourceChanged
 * only when a previous file existed and the full path differs, so the assignment made by
 * Initialize raises nothing. Viewbox and the save hooks default to the whole image and no extra
 * data.
 */
using Sytazo.Diagnostics.Annotations;
using System.IO;
using System.Windows;

namespace Sytazo.Paint.Images
{
    public abstract class PictureAdapter
    {
        public abstract Size OriginalSize { get; }
        protected abstract FrameworkElement CreatePresenterCore();

        internal void Initialize(FileInfo file)
        {
            FileInfo = file;
            Presenter = CreatePresenterCore();
            OnInitialized();
        }

        internal void Terminate()
        {
            try
            {
                OnTerminating();
            }
            finally
            {
                Presenter = null;
                _file = null;
            }
        }

        protected virtual void OnInitialized()
        { }

        protected virtual void OnTerminating()
        { }

        protected internal FrameworkElement Presenter { get; private set; }

        internal void AppendSaveInfo(PictureSaveInfo info)
        {
            AppendSaveInfoCore(info);
        }

        internal void ApplySaveInfo(PictureSaveInfo info)
        {
            ApplySaveInfoCore(info);
        }

        #region FileInfo (source root)

        private FileInfo _file;

        protected internal FileInfo FileInfo
        {
            get { return _file; }
            internal set
            {
                // Compared by full path, so a new FileInfo for the same file is ignored; a null
                // value throws on the FullName access.
                if (_file?.FullName == value.FullName)
                    return;
                var oldValue = _file;
                var newValue = value;
                _file = value;
                if (oldValue != null)
                {
                    OnSourceChanged(oldValue.FullName, newValue.FullName);
                }
            }
        }

        internal virtual Rect Viewbox
        {
            // Default is the whole image in relative units, and the setter discards values, so
            // only overriding adapters can crop.
            get { return new Rect(0, 0, 1, 1); }
            set
            {
            }
        }

        protected virtual void OnSourceChanged([NotNull] string oldValue, [NotNull] string newValue)
        {
        }

        #endregion

        #region Save (internal to Picture)

        protected virtual void AppendSaveInfoCore(PictureSaveInfo info)
        { }

        protected virtual void ApplySaveInfoCore(PictureSaveInfo info)
        {
        }

        #endregion
    }
}
