using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Sytazo.Windows.Media;

/// <summary>
///   图像文件格式不支持。
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Unicode)]
public class ImageFormatNotSupportedException : NotSupportedException
{
  /// <summary>
  ///   相关的文件路径。
  /// </summary>
  public string? FileName { get; init; }

  /// <inheritdoc />
  public ImageFormatNotSupportedException() : base("图像文件格式不支持，因此无法生成图像。")
  {
  }

  /// <inheritdoc />
  public ImageFormatNotSupportedException(string message) : base(message)
  {
  }

  /// <inheritdoc />
  public ImageFormatNotSupportedException(string message, Exception innerException) : base(message, innerException)
  {
  }

  /// <inheritdoc cref="Exception(SerializationInfo, StreamingContext)" />
  [Obsolete("This API supports obsolete formatter-based serialization. It should not be called or extended by application code.")]
  [EditorBrowsable(EditorBrowsableState.Never)]
  protected ImageFormatNotSupportedException(SerializationInfo info, StreamingContext context)
      : base(info, context)
  {
  }
}
