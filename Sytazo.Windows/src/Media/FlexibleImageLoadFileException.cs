using System.Runtime.InteropServices;

namespace Sytazo.Windows.Media;

/// <summary>
///   表示当加载特定文件时，因为文件并非图像，或者图像文件格式不受支持，从而无法读取长宽等图像属性。
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Unicode)]
public class FlexibleImageLoadFileException : NotSupportedException
{
  /// <summary>
  ///   相关的文件路径。
  /// </summary>
  public string? FileName { get; init; }

  /// <inheritdoc />
  public FlexibleImageLoadFileException() : base("因为图像文件格式不支持，或者文件并非图像格式，因此无法生成图像。")
  {
  }

  /// <inheritdoc />
  public FlexibleImageLoadFileException(string message)
      : base(message)
  {
  }

  /// <inheritdoc />
  public FlexibleImageLoadFileException(string message, Exception innerException)
      : base(message, innerException)
  {
  }
}
