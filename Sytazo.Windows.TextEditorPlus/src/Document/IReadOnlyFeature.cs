namespace Sytazo.Windows.TextEditorPlus.Document
{
    /// <summary>
    /// 不可变的特性
    /// </summary>
    public interface IReadOnlyFeature : IFeature
    {
    }
}
