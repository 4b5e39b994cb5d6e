namespace Sytazo.Windows.Environments;

/// <summary>
/// 当前操作系统的信息。
/// </summary>
public static class SystemInfo
{
    /// <summary>获取当前系统是否为 Windows XP（NT 5.x）。</summary>
    public static bool IsWindowsXp => Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major == 5;
}
