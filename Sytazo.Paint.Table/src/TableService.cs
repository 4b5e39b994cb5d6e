/*
 * Static settings shared by all tables: the save-info parser, a temp folder path, the two resize
 * cursors and a flag that marks a split-line drag in progress.
 */
using System.Windows.Input;
using Sytazo.Paint.Framework;
using Sytazo.Storage;

namespace Sytazo.Paint.Table;

public static class TableService
{
    /// <summary>
    ///     解析对应的文件节点的 Parser
    /// </summary>
    public static ISaveInfoParser SaveInfoParser { get; set; }

    public static string TempFolder { get; set; }

    /// <summary>
    ///     调整行宽的自定义鼠标样式
    /// </summary>
    public static Cursor VDragCursor => vdragCursor ??= CustomCursors.GetCursor(CursorStyle.NS_S);

    /// <summary>
    /// Null until VDragCursor is first read; after that the same cursor instance is returned.
    /// </summary>
    private static Cursor vdragCursor;

    /// <summary>
    ///     调整列宽的自定义鼠标样式
    /// </summary>
    public static Cursor HDragCursor => hdragCursor ??= CustomCursors.GetCursor(CursorStyle.WE_S);

    /// <summary>
    /// Cached the same way by HDragCursor.
    /// </summary>
    private static Cursor hdragCursor;

    /// <summary>
    /// 是否正在调整行列分割线
    /// </summary>
    public static bool SplitAdjusting
    {
        get => splitAdjusting;
        set => splitAdjusting = value;
    }

    /// <summary>
    /// A single flag for the process, shared by every table rather than held per instance.
    /// </summary>
    private static bool splitAdjusting;
}
