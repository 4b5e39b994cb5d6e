using System;
using System.Runtime.InteropServices;

namespace Sytazo.Windows.Notifications;

/// <summary>
/// 允许用户选择一个文件的类。创建此类的派生类以访问更具体的文件对话框，如打开文件或保存文件对话框。
/// </summary>
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Unicode)]
public class FileDialog
{
    /// <summary>
    /// 获取或设置对话框的类型。
    /// </summary>
    /// <returns>对话框类型。</returns>
    public FileDialogType Type;

    /// <summary>
    /// 获取或设置附加的数据。
    /// </summary>
    public object Tag;

    /// <summary>
    /// 指示是否自动添加扩展名。
    /// </summary>
    public bool AddExtension = true;

    /// <summary>
    /// 获取或设置扩展名。
    /// </summary>
    public string DefaultExt = string.Empty;

    /// <summary>
    /// 指示是否允许多选。
    /// </summary>
    public bool Multiselect = false;

    /// <summary>
    /// 获取或设置文件名。
    /// </summary>
    public string SafeFileName = string.Empty;

    /// <summary>
    /// 获取或设置文件名列表。
    /// </summary>
    public string[] SafeFileNames = new string[] { string.Empty };

    /// <summary>
    /// 获取或设置文件名。
    /// </summary>
    public string FileName = string.Empty;

    /// <summary>
    /// 获取或设置文件名列表。
    /// </summary>
    public string[] FileNames = new string[] { string.Empty };

    /// <summary>
    /// 获取或设置文件的筛选条件。
    /// </summary>
    public string Filter = string.Empty;

    /// <summary>
    /// 筛选的索引。
    /// </summary>
    public int FilterIndex = 1;

    /// <summary>
    /// 获取或设置初始目录。
    /// </summary>
    public string InitialDirectory = string.Empty;

    /// <summary>
    /// 获取或设置对话框的标题。
    /// </summary>
    public string Title = string.Empty;
}
