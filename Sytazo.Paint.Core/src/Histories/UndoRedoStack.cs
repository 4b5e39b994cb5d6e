/*
 * Holds the pair of operation stacks, both created empty and set only here; callers push and pop
 * on them directly.
 */
using System.Collections.Generic;

namespace Sytazo.Paint.Histories
{
    public class UndoRedoStack
    {
        public UndoRedoStack()
        {
            UndoStack = new Stack<IOperation>();
            RedoStack = new Stack<IOperation>();
        }

        public Stack<IOperation> UndoStack { get; private set; }
        public Stack<IOperation> RedoStack { get; private set; }
    }
}
