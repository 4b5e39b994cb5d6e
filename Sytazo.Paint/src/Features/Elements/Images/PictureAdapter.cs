/*
 * Base for the objects that put an image file on screen. Initialize stores the file, builds the
 * presenter through CreatePresenterCore and then calls OnInitialized. Terminate runs OnTerminating
 * and then clears the presenter and file. Derived adapters report the natural size, may expose a
 * viewbox and react to a new path through OnSourceChanged. Reading and writing save info go
 * through overridable hooks that do nothing by default.
 */
using System.IO;
using System.Windows;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Paint.Images;

namespace Sytazo.Paint.Features.Elements.Images;

public abstract class PictureAdapter
{
    private FileInfo? _fileInfo;
    private FrameworkElement? _presenter;

    public abstract Size OriginalSize { get; }

    /// <summary>
    /// 控制元素真正在界面上的显示器
    /// </summary>
    protected abstract FrameworkElement CreatePresenterCore();
    internal void Initialize(FileInfo file)
    {
        FileInfo = file;
        // FileInfo must be set before the presenter is built because CreatePresenterCore
        // implementations read FileInfo!.FullName; the old value is null here, so no
        // OnSourceChanged fires.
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
            // Runs in finally so presenter and file are cleared even when OnTerminating throws.
            Presenter = null;
            _fileInfo = null;
        }
    }

    protected virtual void OnInitialized() { }

    protected virtual void OnTerminating() { }

    protected internal FrameworkElement? Presenter
    {
        get => _presenter;
        private set => _presenter = value;
    }
    //定义写入的方法 支持动图写入 保证向下兼容
    internal void AppendSaveInfo(PictureSaveInfo info)
    {
        AppendSaveInfoCore(info);
    }

    internal void ApplySaveInfo(PictureSaveInfo info)
    {
        ApplySaveInfoCore(info);
    }

    protected internal FileInfo? FileInfo
    {
        get => _fileInfo;
        internal set
        {
            if (_fileInfo?.FullName == value?.FullName)
            {
                return;
            }

            var oldValue = _fileInfo;
            var newValue = value;
            _fileInfo = value;

            // The first assignment from null raises nothing; only a later change of full path
            // does, including a change to null.
            if (!(oldValue is null))
            {
                OnSourceChanged(oldValue?.FullName, newValue?.FullName);
            }
        }
    }

    protected internal virtual Rect Viewbox
    {
        get => new Rect(0, 0, 1, 1);
        set { }
    }

    protected internal virtual bool IsSingleFrameBitmap => false;

    protected virtual void OnSourceChanged(string? oldValue, string? newValue)
    {
    }
    protected virtual void AppendSaveInfoCore(PictureSaveInfo info)
    {
        // Do nothing.
    }
    protected virtual void ApplySaveInfoCore(PictureSaveInfo info)
    {
        // Do nothing.
    }
    protected internal virtual bool CanHandle(string fileName)
    {
        return true;
    }
}
