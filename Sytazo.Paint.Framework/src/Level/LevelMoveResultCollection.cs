/*
 * Groups the per-level move results of one layering change so they can be undone or redone
 * together against one ILevelErratic. Undo and Redo walk the results in stored order, passing the
 * erratic to each, then call its EndMove once. The private constructor builds the shared Empty
 * instance, whose AreAnyLayersChanged is false, so Undo and Redo on it return at once. Combine
 * merges two collections that target the same erratic instance into one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sytazo.ComponentModel;

namespace Sytazo.Paint.Framework.Level;

public class LevelMoveResultCollection
{
    private readonly ILevelErratic _levelErratic;
    private readonly IReadOnlyList<LevelMoveResult> _levelMoveResultList;
    /// <summary>
    /// Defaults to true; only the private constructor behind Empty sets it to false.
    /// </summary>
    private readonly bool _areAnyLayersChanged = true;

    internal LevelMoveResultCollection(IReadOnlyList<LevelMoveResult> levelMoveResultList,
        ILevelErratic levelErratic)
    {
        _levelMoveResultList = levelMoveResultList;
        _levelErratic = levelErratic;
    }

    internal LevelMoveResultCollection(LevelMoveResult levelMoveResult, ILevelErratic levelErratic)
    {
        _levelMoveResultList = new[] { levelMoveResult };
        _levelErratic = levelErratic;
    }

    private LevelMoveResultCollection()
    {
        _areAnyLayersChanged = false;
    }

    public void Undo()
    {
        if (!AreAnyLayersChanged)
            return;
        // Undo walks the results in the same order as Redo, not reversed.
        foreach (var levelMoveResult in LevelMoveResultList)
        {
            levelMoveResult.Undo(LevelErratic);
        }

        // EndMove runs once after all results rather than per result.
        LevelErratic.EndMove();
    }

    public void Redo()
    {
        if (!AreAnyLayersChanged)
            return;
        foreach (var levelMoveResult in LevelMoveResultList)
        {
            levelMoveResult.Redo(LevelErratic);
        }

        LevelErratic.EndMove();
    }

    private ILevelErratic LevelErratic =>
        _levelErratic;

    /// <summary> 层级是否变化 </summary>
    public bool AreAnyLayersChanged =>
        _areAnyLayersChanged;

    private IReadOnlyList<LevelMoveResult> LevelMoveResultList =>
        _levelMoveResultList;

    /// <summary>
    /// If one side is null or moved nothing, the other is returned unchanged. Otherwise a new collection
    /// holds a's results followed by b's, in that order.
    /// </summary>
    public static LevelMoveResultCollection Combine(LevelMoveResultCollection? a, LevelMoveResultCollection? b)
    {
        switch (a)
        {
            case null when b == null:
                {
                    #region IfDebug

                    if (DebuggingProperties.IsDebug)
                    {
                        throw new ArgumentNullException("不能合并两个空的元素");
                    }

                    #endregion

                    return null;
                }
            case not null when b == null:
                return a;
            case null when b != null:
                return b;
        }

        // Example: Combine(Empty, x) returns x itself, with no new collection built.
        if (!a.AreAnyLayersChanged)
            return b;
        if (!b.AreAnyLayersChanged)
            return a;

        // Compared by identity, not equality: both collections must hold the very same erratic
        // instance.
        if (!ReferenceEquals(a.LevelErratic, b.LevelErratic))
        {
            throw new ArgumentException("不能合并两个不同容器");
        }

        // Copies a's list before appending, so neither input collection is modified.
        var list = a.LevelMoveResultList.ToList();
        list.AddRange(b.LevelMoveResultList);

        return new LevelMoveResultCollection(list, a.LevelErratic);
    }

    internal static readonly LevelMoveResultCollection Empty = new();
}
