/*
 * Groups ordered child operations into one undo step. Redo runs the children in list order and
 * undo runs them in reverse, so later children are undone before the earlier ones they may build
 * on.
 */
using System.Collections.Generic;
using System.Linq;

namespace Sytazo.Paint.Histories
{
    /// <summary>
    /// 复合操作是一系列顺序相关的操作的集
    /// </summary>
    public class CompoundOperation : IOperation
    {
        private const string ChildrenEmptyError = "尚不包含任何子撤销重做操作，请通过 Children 属性添加。";

        public CompoundOperation()
        {
            Children = new List<IOperation>();
        }

        public void Redo()
        {
            // Redo and Undo both throw InvalidOperationException while Children is empty; children
            // are added through the list after construction.
            Ensure.That(Children.Any()).OtherwiseThrow(new System.InvalidOperationException(ChildrenEmptyError));

            foreach (var operation in Children)
            {
                operation.Redo();
            }
        }

        public void Undo()
        {
            Ensure.That(Children.Any()).OtherwiseThrow(new System.InvalidOperationException(ChildrenEmptyError));
            foreach (var operation in Enumerable.Reverse(Children))
            {
                operation.Undo();
            }
        }

        public List<IOperation> Children { get; private set; }
    }
}
