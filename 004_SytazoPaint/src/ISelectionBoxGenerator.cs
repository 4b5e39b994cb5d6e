using System.Collections.Generic;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint
{
    /// <summary>
    /// 选择框生成器
    /// </summary>
    public interface ISelectionBoxGenerator
    {
        /// <summary>
        ///  生成选择框
        /// </summary>
        /// <param name="slide"></param>
        /// <param name="elements"></param>
        void GenerateSelectionBox([NotNull] Slide slide, [NotNull] IList<Element> elements);

        /// <summary>
        /// 取消生成选择框
        /// </summary>
        /// <param name="slide"></param>
        /// <param name="elements"></param>
        void DegenerateSelectionBox([NotNull] Slide slide, [NotNull] IList<Element> elements);
    }
}
