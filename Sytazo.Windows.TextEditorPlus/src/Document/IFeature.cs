using System.Collections.Generic;

namespace Sytazo.Windows.TextEditorPlus.Document
{
    /// <summary>
    /// 文档的特性
    /// </summary>
    public interface IFeature : IReadOnlyCollection<string>
    {
        /// <summary>
        /// 是否具有某特性
        /// </summary>
        /// <param name="feature">特性</param>
        /// <returns>是否具有某特性</returns>
        bool HasFeature(IFeature feature);
    }
}
