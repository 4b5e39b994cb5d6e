/*
 * Declares kernel32's `CreateFile` and the two enums that type its share-mode and
 * creation-disposition arguments.
 */
using System.Runtime.InteropServices;

namespace Sytazo.Windows.Native;

/// <summary>
///     kernel32.dll 中的函数。
/// </summary>
public static class Kernel32
{
    /// <summary>
    /// `CharSet.Unicode` binds the wide-character entry point; `SetLastError` lets callers read the
    /// error with `Marshal.GetLastWin32Error` when the returned handle is invalid.
    /// </summary>
    [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern IntPtr CreateFile(string fileName, uint desiredAccess, FileShareMode shareMode, IntPtr securityAttributes,
        FileCreationDisposition creationDisposition, uint flagsAndAttributes, IntPtr templateFile);
}

/// <summary>
///     CreateFile 的共享方式。
/// </summary>
[Flags]
public enum FileShareMode : uint
{
    Read = 1,
    Write = 2,
}

/// <summary>
///     CreateFile 在文件存在或不存在时的做法。
/// </summary>
public enum FileCreationDisposition : uint
{
    OPEN_EXISTING = 3,
}
