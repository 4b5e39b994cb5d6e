namespace Sytazo.DordaVan.Explorer;

/// <summary>
/// 文件筛选器：筛选类型和它包含的扩展名（如 ".png"）。
/// </summary>
public class FileFilter
{
    public EasiFilterType Type { get; set; }

    public string[] Patterns { get; set; }
}
