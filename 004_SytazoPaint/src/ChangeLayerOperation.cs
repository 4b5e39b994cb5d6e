/*
 * Records level (z-order) changes of slide elements as an undoable operation. The public
 * constructor keeps only entries whose before and after levels differ by more than the 1e-05
 * tolerance, so AnyLayerChanged reports whether anything actually moves. Redo writes each entry's
 * After level onto the element that the slide returns for its id, and Undo writes Before. Both
 * assign absolute values, so repeating a call gives the same result. The ElementLevel helpers set
 * the new levels themselves before building the operation, so no Redo is needed to apply them the
 * first time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Documents;
using Sytazo.Mathematics;

namespace Sytazo.Paint
{
    /// <summary>
    /// 表示改变 Slide 内元素层级的操作。
    /// </summary>
    public class ChangeLayerOperation : IOperation
    {
        private readonly Slide _slide;

        private readonly ElementLayerChangeInfo[] _layerInfos;

        /// <summary>
        /// Shared instance from the private constructor: _slide stays null and the info array is
        /// empty, so Redo and Undo loop zero times and never touch a slide.
        /// </summary>
        private static readonly ChangeLayerOperation EmptyOperation = new ChangeLayerOperation();

        private ChangeLayerOperation()
        {
            this._layerInfos = new ElementLayerChangeInfo[0];
        }

        /// <summary>
        /// 初始化 <see cref="ChangeLayerOperation"/> 的新实例。
        /// </summary>
        /// <param name="slide"> Slide 对象。</param>
        /// <param name="infos">层级信息。</param>
        public ChangeLayerOperation([NotNull] Slide slide, [NotNull] IEnumerable<ElementLayerChangeInfo> infos)
        {
            if (slide == null) throw new ArgumentNullException("slide");
            if (infos == null) throw new ArgumentNullException("infos");

            this._slide = slide;
            // Example: infos (3 → 3.000001) and (3 → 3.5) leave only the second entry; an empty or
            // all-unchanged input gives an empty array.
            this._layerInfos = infos.Where(i => !Nearly.Equals(i.Before, i.After, 1e-05)).ToArray();
        }

        /// <summary>
        /// 获取一个值，该值指示操作是否改变任何一个元素层级。
        /// </summary>
        public bool AnyLayerChanged => _layerInfos.Any();

        /// <summary>
        /// 获取空的层级调整操作。
        /// </summary>
        public static ChangeLayerOperation Empty => EmptyOperation;

        void IOperation.Redo()
        {
            foreach (var info in _layerInfos)
            {
                _slide.GetElementById(info.ElementId).Level = info.After;
            }
        }
        
        void IOperation.Undo()
        {
            foreach (var info in _layerInfos)
            {
                _slide.GetElementById(info.ElementId).Level = info.Before;
            }
        }
    }

    public class ElementLayerChangeInfo
    {
        /// <summary>
        /// 获取要改变层级的元素 ID。
        /// </summary>
        public string ElementId { get; private set; }

        /// <summary>
        /// 获取改变前的元素层级。
        /// </summary>
        public double Before { get; private set; }

        /// <summary>
        /// 改变后的元素层级。
        /// </summary>
        public double After { get; private set; }

        /// <summary>
        /// 初始化 <see cref="ElementLayerChangeInfo"/> 类的新实例。
        /// </summary>
        public ElementLayerChangeInfo(string id, double before, double after)
        {
            ElementId = id;
            Before = before;
            After = after;
        }
    }
}
