/*
 * Pairs a folder's Name with its Path; ToString yields Name for display.
 */
namespace Sytazo.DordaVan.Explorer;

/// <summary>
/// 路径导航中的一级文件夹。
/// </summary>
public class BreadCrumbItem
{
    public string Name { get; set; }

    public string Path { get; set; }

    public override string ToString() => Name;
}
