/*
 * A selection box that exposes a settable list of its selected elements.
 */
using System.Collections.Generic;

namespace Sytazo.Paint
{
    public interface ISelectionBox
    {
        //选择框不应持久保存 SelectedElements 引用
        IList<Element> SelectedElements { get; set; }
    }
}
