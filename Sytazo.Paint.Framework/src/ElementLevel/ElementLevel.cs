/*
 * Slide extension methods that change the stacking order of elements. Each single-element overload
 * wraps the element in a one-item array and calls the sequence overload, which asks the slide's
 * LevelStorage for the move and wraps the returned LevelMoveResultCollection in a
 * ChangeLayerOperation. The operation is not inserted into any undo/redo provider here, so the
 * caller decides whether to record it.
 */
using System.Linq;
using System.Collections.Generic;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework.ElementLevel;
using Sytazo.Paint.Framework.Level;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint.Framework.ElementLevel;

public static class ElementLevel
{

    [NotNull]
    public static ChangeLayerOperation BringElementForward([NotNull] this Slide slide, [NotNull] Element element)
    {
        return BringElementForward(slide, new[] { element });
    }

    [NotNull]
    public static ChangeLayerOperation SendElementBackward([NotNull] this Slide slide, [NotNull] Element element)
    {
        return SendElementBackward(slide, new[] { element });
    }

    [NotNull]
    public static ChangeLayerOperation BringElementToFront([NotNull] this Slide slide, [NotNull] Element element)
    {
        return BringElementToFront(slide, new[] { element });
    }

    [CanBeNull]
    public static ChangeLayerOperation SendElementToBack([NotNull] this Slide slide, [NotNull] Element element)
    {
        return SendElementToBack(slide, new[] { element });
    }



    [NotNull]
    public static ChangeLayerOperation BringElementForward(this Slide slide, IEnumerable<Element> elements)
    {
        // ToArray materializes the sequence once before it reaches LevelStorage.
        var moveResult = slide.LevelStorage.MoveUp( elements.ToArray());

        return GetChangeLayerOperation(slide, moveResult);
    }

    [NotNull]
    public static ChangeLayerOperation SendElementBackward(this Slide slide, IEnumerable<Element> elements)
    {
        var moveResult = slide.LevelStorage.MoveDown( elements.ToArray());


        return GetChangeLayerOperation(slide, moveResult);
    }


    [CanBeNull]
    public static ChangeLayerOperation BringElementToFront(this Slide slide, IEnumerable<Element> elements)
    {
        var moveResult = slide.LevelStorage.MoveToTop(elements.ToArray());


        return GetChangeLayerOperation(slide, moveResult);
    }

    [CanBeNull]
    public static ChangeLayerOperation SendElementToBack(this Slide slide, IEnumerable<Element> elements)
    {
        var moveResult = slide.LevelStorage.MoveToBottom(elements.ToArray());

        return GetChangeLayerOperation(slide, moveResult);
    }
    /// <summary>
    /// A new operation is returned even when AreAnyLayersChanged is false, so callers can check
    /// that property before recording it.
    /// </summary>
    private static ChangeLayerOperation GetChangeLayerOperation(Slide slide, LevelMoveResultCollection levelMoveResult)
    {
        return new ChangeLayerOperation(slide, levelMoveResult);
    }
}
