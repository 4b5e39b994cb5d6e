/*
 * Extension entry points for element layering. Three slide methods are hidden from editors: one
 * cannot be called and throws NotSupportedException, one sorts elements through the slide's
 * LevelStorage, and one forwards to LevelManager.GetTopElement after argument checks. The
 * ILevelContainer methods move the given elements in the container's own LevelStorage, find the
 * owning slide by casting the container to DependencyObject, and wrap the result in a
 * ChangeLayerOperation without recording it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows;
using System;
using Sytazo.Paint.Framework.Level;

using System.ComponentModel;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework.ElementLevel;

using Sytazo.Paint.Framework.Operations;


namespace Sytazo.Paint.Framework.Level.ElementLevel;


public static class LevelUnit
{
    /// <summary>
    /// 不合时宜
    /// </summary>
    [Obsolete("不支持的方法", true)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static int GetElementLevel(this Slide slide, ILevelElement element)
    {
        // 弃用方法
        throw new NotSupportedException();
    }

    [NotNull]
    [Obsolete("请使用 LevelManager.GetLevelSortedElements 代替")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static List<Element> GetLevelSortedElements([NotNull] this Slide slide, [NotNull] IEnumerable<Element> elements)
    {
        // The slide check throws through a local function; the effect is the same as the direct
        // elements check below.
        if (slide is null)error_throw();
        void error_throw() =>
            throw new ArgumentNullException(nameof(slide));
        if (elements is null)
            throw new ArgumentNullException(nameof(elements));

        // The storage works with level elements; Cast turns each back into Element and throws
        // InvalidCastException for any that is not one.
        return slide.LevelStorage.GetLevelSortedElements(elements.ToArray()).Cast<Element>().ToList();

    }

    [Obsolete("请使用 LevelManager.GetTopElement 代替")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static Element GetTopElement([NotNull] this Slide slide, [NotNull][ItemNotNull] IList<Element> elements)
    {
        if (elements is null)
            throw new ArgumentNullException(nameof(elements));
        // An empty list is rejected here before delegating.
        if (!elements.Any())
            throw new ArgumentException("传入的elements不能为空");


        return LevelManager.GetTopElement(slide, elements);
    }

    /// <summary>
    /// 前置选中的元素
    /// </summary>
    /// <param name="elementLevelContainer">元素所在的层级容器。</param>
    /// <param name="elements">当前被选中的元素。</param>
    /// <returns></returns>
    public static ChangeLayerOperation BringElementForward([NotNull] this ILevelContainer elementLevelContainer, params ILevelElement[] elements)
    {
        // params allows zero elements; the resulting array goes to MoveUp as is.
        var moveResult = elementLevelContainer.LevelStorage.MoveUp(elements);
        // The cast throws InvalidCastException when the container is not a DependencyObject, and
        // this happens after the move has already been requested from storage.
        var slide = Slide.GetSlide((DependencyObject)elementLevelContainer);

        return GetChangeLayerOperation(slide, moveResult);

    }

    public static ChangeLayerOperation SendElementBackward([NotNull] this ILevelContainer elementLevelContainer, params ILevelElement[] elements)
    {
        var moveResult = elementLevelContainer.LevelStorage.MoveDown(elements);
        var slide = Slide.GetSlide((DependencyObject)elementLevelContainer);

        return GetChangeLayerOperation(slide, moveResult);
    }

    [CanBeNull]
    public static ChangeLayerOperation BringElementToFront([NotNull] this ILevelContainer elementLevelContainer, params ILevelElement[] elements)
    {
        var moveResult = elementLevelContainer.LevelStorage.MoveToTop(elements);
        var slide = Slide.GetSlide((DependencyObject)elementLevelContainer);

        return GetChangeLayerOperation(slide, moveResult);
    }

    public static ChangeLayerOperation SendElementToBack([NotNull] this ILevelContainer elementLevelContainer, params ILevelElement[] elements)
    {
        var moveResult = elementLevelContainer.LevelStorage.MoveToBottom(elements);
        var slide = Slide.GetSlide((DependencyObject)elementLevelContainer);

        return GetChangeLayerOperation(slide, moveResult);
    }

    /// <summary>
    /// Same wrapping as the slide extensions: always a new operation, never recorded here.
    /// </summary>
    private static ChangeLayerOperation GetChangeLayerOperation(Slide slide ,LevelMoveResultCollection levelMoveResult)
    {
        return new ChangeLayerOperation(slide, levelMoveResult);
    }
}
