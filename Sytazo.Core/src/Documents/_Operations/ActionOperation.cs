/*
 * Wraps two optional delegates as an undoable operation. Undo and Redo each invoke theirs, and a
 * null delegate makes that call do nothing.
 */
using System;

namespace Sytazo.Documents._Operations {
  /// <summary>
  /// 封装一个由两个 Action 构成的操作。这对于构造那些没有依赖关系的图形绘制操作来说非常合适。
  /// </summary>
  public class ActionOperation: IOperation {
    private readonly Action _undo;
    private readonly Action _redo;

    public ActionOperation(Action undo, Action redo) {
      _undo = undo;
      _redo = redo;
    }

    public void Undo() {
      _undo?.Invoke();
    }

    public void Redo() {
      _redo?.Invoke();
    }
  }
}
