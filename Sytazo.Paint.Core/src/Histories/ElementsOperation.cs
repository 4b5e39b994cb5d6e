/*
 * Abstract base for operations over a fixed set of elements on one slide. It only stores the slide
 * and the elements, and subclasses decide what Redo and Undo do with them.
 */
using System.Collections.Generic;

namespace Sytazo.Paint.Histories
{
    /// <summary>
    /// 抽象类，描述或基于触发元素集的相关操作
    /// </summary>
    public abstract class ElementsOperation : IOperation
    {
        internal Slide Slide { get; private set; }

        internal IEnumerable<IElement> Elements { get; private set; }

        protected ElementsOperation(Slide slide, IEnumerable<IElement> elements)
        {
            Slide = slide;
            Elements = elements;
        }

        protected ElementsOperation(Slide slide, IElement element)
        {
            Slide = slide;
            // Wrapped in a one-item array so subclasses always see a sequence.
            Elements = new[] { element };
        }

        public abstract void Redo();

        public abstract void Undo();
    }
}
