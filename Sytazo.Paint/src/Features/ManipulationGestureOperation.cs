/*
 * Records a board's content scale and offset from before and after a pan/zoom gesture so the
 * gesture can be undone and redone as one operation. Redo writes the new pair to the board and
 * undo writes the old pair.
 */
using System.Windows;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint.Features;

/// <summary>
/// 平移拉伸手势操作。
/// </summary>
internal class ManipulationGestureOperation : BoardOperationBase
{
    /// <summary>
    /// All four values are captured once in the constructor and are readonly, so any number of
    /// undo/redo cycles toggles between the same two states.
    /// </summary>
    private readonly double _oldScale;
    private readonly Vector _oldOffset;
    private readonly double _newScale;
    private readonly Vector _newOffset;

    /// <summary>
    /// 实例化<see cref="ManipulationGestureOperation"/>类型的新实例。
    /// </summary>
    /// <param name="board">白板。</param>
    /// <param name="oldScale">平移拉伸调整前的缩放比。</param>
    /// <param name="oldOffset">平移拉伸调整前的偏移。</param>
    /// <param name="newScale">平移拉伸调整后的缩放比。</param>
    /// <param name="newOffset">平移拉伸调整后的偏移。</param>
    public ManipulationGestureOperation(Board board, double oldScale, Vector oldOffset, double newScale, Vector newOffset) : base(board)
    {
        _oldScale = oldScale;
        _oldOffset = oldOffset;
        _newScale = newScale;
        _newOffset = newOffset;
    }

    protected override void OnRedo()
    {
        Board.ContentScale = _newScale;
        Board.ContentOffset = _newOffset;
    }

    protected override void OnUndo()
    {
        Board.ContentScale = _oldScale;
        Board.ContentOffset = _oldOffset;
    }
}
