using System.Collections.Generic;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Framework.SelectionBoxs
{
    /// <summary>
    /// 选择框生成器。
    /// </summary>
    public interface ISelectionBoxGenerator
    {
        /// <summary>
        /// 生成所有选择框。
        /// </summary>
        void GenerateSelectionBox([NotNull] Slide slide, [NotNull] IList<Element> elements);

        /// <summary>
        /// 移除选择框
        /// </summary>
        void DegenerateSelectionBox([NotNull] Slide slide, [NotNull] IList<Element> elements);
    }
}
