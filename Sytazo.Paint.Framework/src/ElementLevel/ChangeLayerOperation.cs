/*
 * Undoable layer move (raise, lower, to front, to back) on a slide; it holds the
 * LevelMoveResultCollection produced for the move and forwards redo and undo to it.
 */
using System;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework.Operations;
using Sytazo.Paint.Framework.Level;

namespace Sytazo.Paint.Framework.ElementLevel;


/// <summary>
/// 提升/下降/置顶/置底图层
/// </summary>
public class ChangeLayerOperation : ElementOperation
{
    private readonly LevelMoveResultCollection _levelMoveResult;

    /// <summary>
    /// False for a move that changed nothing; the collection's Undo and Redo then return at once.
    /// </summary>
    public bool AreAnyLayersChanged =>
        _levelMoveResult.AreAnyLayersChanged;

    public ChangeLayerOperation(
        [NotNull] Slide slide,
        [NotNull] LevelMoveResultCollection levelMoveResult
        ) : base(slide)
    {

        // These checks run after the base constructor has already received slide.
        if (slide is null) throw new ArgumentNullException(nameof(slide));
        if (levelMoveResult is null) throw new ArgumentNullException(nameof(levelMoveResult));


        _levelMoveResult = levelMoveResult;
    }
    protected override void OnRedo()
    {
        _levelMoveResult.Redo();
    }

    protected override void OnUndo()
    {
        _levelMoveResult.Undo();
    }
}
