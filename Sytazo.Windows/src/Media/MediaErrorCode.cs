namespace Sytazo.Windows.Media;

/// <summary>
///   媒体播放失败的原因。
/// </summary>
public enum MediaErrorCode
{
  /// <summary>未知错误。</summary>
  UnknownError,

  /// <summary>无法打开媒体文件。</summary>
  OpenMediaFailed,

  /// <summary>无法打开输出设备（如声卡）。</summary>
  OpenOutDeviceFailed,
}
