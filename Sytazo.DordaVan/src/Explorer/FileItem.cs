using System.ComponentModel;
using System.Runtime.CompilerServices;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.DordaVan.Explorer;

/// <summary>
/// One file or folder in the explorer's list. Name and State notify, so a rename shows at once.
/// </summary>
public class FileItem : INotifyPropertyChanged
{
    private FileState _state;

    /// <summary>
    /// 文件或文件夹的显示名。
    /// </summary>
    public FileItemName Name { get; } = new();

    /// <summary>
    /// 完整路径。
    /// </summary>
    public string Path { get; set; }

    /// <summary>
    /// 文件类型；排序时先按它分组。
    /// </summary>
    public FileType Type { get; set; }

    /// <summary>
    /// 文件大小（字节）。
    /// </summary>
    public long Size { get; set; }

    /// <summary>
    /// 修改时间。
    /// </summary>
    public DateTime DateTime { get; set; }

    /// <summary>
    /// 是否正在重命名。
    /// </summary>
    public FileState State
    {
        get => _state;
        set
        {
            _state = value;
            OnPropertyChanged();
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}

/// <summary>
/// The shown name of a <see cref="FileItem"/>. It notifies when it changes, and sorts by its text, ignoring case.
/// </summary>
public class FileItemName : INotifyPropertyChanged, IComparable
{
    private string _content;

    public string Content
    {
        get => _content;
        set
        {
            _content = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Content)));
        }
    }

    public int CompareTo(object obj) => string.Compare(Content, (obj as FileItemName)?.Content, StringComparison.CurrentCultureIgnoreCase);

    public override string ToString() => Content;

    public event PropertyChangedEventHandler PropertyChanged;
}
