using System;

namespace Sytazo.DordaVan.EasiExplorer
{
    /// <summary>
    /// 正在编辑的类型
    /// </summary>
    [Flags]
    public enum EditingModes
    {
        /// <summary>
        /// None is 0 and so cannot be tested with HasFlag; compare with equality instead.
        /// </summary>
        None = 0X0,

        /// <summary>
        /// 创建文件夹
        /// </summary>
        CreateFolder = 0x1,

        /// <summary>
        /// 重命名
        /// </summary>
        Rename = 0x2,

        /// <summary>
        /// All is its own bit (0x100), not CreateFolder | Rename, so a HasFlag check for a single
        /// mode returns false when only All is set.
        /// </summary>
        All = 0X100
    }

    public enum SelectionMode
    {
        None,

        Single,

        /// <summary>
        /// 多选不能shift多选
        /// </summary>
        Multiple,

        Extend,
    }


    public enum FileState
    {
        Normal = 0x0,

        Renaming = 0x1,
    }

    /// <summary>
    /// Unknown is 0, so a default FileType field reads as Unknown until it is assigned.
    /// </summary>
    public enum FileType
    {
        Unknown = 0x0,
        Shortcut,
        Folder,
        File,
        Audio,
        Video,
        Image,
        Enb,
        Ppt,
    }

    /// <summary>
    /// 视图状态
    /// </summary>
    public enum ViewState
    {
        /// <summary>
        /// 图标视图
        /// </summary>
        IconView=0,

        /// <summary>
        /// 表格视图
        /// </summary>
        GridView=1
    }


    public enum RootType
    {
        /// <summary>
        /// 本地磁盘
        /// </summary>
        Disk=0x0,

        /// <summary>
        /// 文档库
        /// </summary>
        Document = 0x1,

        /// <summary>
        /// 图片库
        /// </summary>
        Pictures = 0x2,

        /// <summary>
        /// DmToolUI中桌面
        /// </summary>
        Desk = 0x3,

        /// <summary>
        /// 最近
        /// </summary>
        Recent = 0x4,

        /// <summary>
        /// USB设备
        /// </summary>
        Usb = 0x5,

        CloudDisk = 6,

        /// <summary>
        /// Others is pinned to 7 so the implicit values that follow keep their order after
        /// CloudDisk.
        /// </summary>
        Others = 7, //其它（最近看过等等）
        /// <summary>
        /// Values continue from Others, so Video, Music and Download are 8, 9 and 10; inserting a
        /// member before them shifts these numbers.
        /// </summary>
        Video,
        Music,
        Download
    }

    public enum EasiFilterType
    {
        Files,
        Media,
        Image,
        Audio,
        Video,

        /// <summary>
        /// 音频和视频
        /// </summary>
        AudioVideo,

        /// <summary>
        /// enb文件
        /// </summary>
        Enb,
        Ppt,
        All,
        Others
    }
}
