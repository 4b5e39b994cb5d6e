/*
 * Erases through an EraserMask that is rebuilt for each erasing section and moved along the eraser
 * path point by point. When a section ends, the mask yields an optional undo operation and the
 * list of elements it touched. Split-erasable elements are replaced by the new elements they
 * create, and the remaining touched elements are removed when they report being fully erased or,
 * lacking that support, shrink to almost no size. Every slide change is stored as an operation,
 * and OnErasingCompleted bundles the operations of all sections into one combined operation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sytazo.ComponentModel;
using Sytazo.Documents;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint.Inks;

internal class MaskEraserHandler : EraserHandler
{

    private readonly Slide _targetCanvas;
    private readonly List<IOperation> _operations = new List<IOperation>();
    private EraserMask? _mask;

    public MaskEraserHandler(Slide slide)
    {
        _targetCanvas = slide;
    }

    #region Overrides of EraserHandler

    public override void OnErasingSectionStarted(Point point)
    {
        _mask = new EraserMask(_targetCanvas);
    }

    public override void OnErasingSectionCompleted()
    {
        // CreateUndoRedo may give null, in which case the mask contributes no operation.
        var mask = _mask.CreateUndoRedo();
        if (mask != null)
        {
            _operations.Add(mask);
        }

        var selectedElements = _mask.GetErasedElementList();

        // 1. 调用被擦划元素的安全时序函数
        foreach (var element in selectedElements.OfType<IEraseSensitive>())
        {
            element.OnErasingCompleted();
        }

        // 2. 遍历多次橡皮擦擦除了目标可擦除元素转储为新的对象的情况
        var toRemove = new List<Element>();
        var newElements = new List<Element>();

        foreach (var element in selectedElements.OfType<ISplitErasableInk>())
        {
            // The check runs only in debug builds; otherwise such an element is treated only as
            // split-erasable.
            if (DebuggingProperties.IsDebug && element is IFullyErasedSupport)
            {
                throw new NotSupportedException(
                    "禁止一个元素同时继承 ISplitErasableInk 和 IFullyErasedSupport 接口，仅调试下抛出\r\n如果一个元素继承 ISplitErasableInk 接口则表示可以被擦断，每次擦完之后将会返回多个新的元素，意味着功能上和 IFullyErasedSupport 支持被完全擦掉是重叠的。一旦同时继承这两个接口，框架层将不知道如何处理");
            }
            var newElementsTemp = element.CreateNewInkOnErased().ToList();
            if (newElementsTemp.Any())
            {
                newElements.AddRange(newElementsTemp);
            }

            // A split element is always removed, even when it creates no new elements.
            toRemove.Add((Element)element);
        }

        // 3. 操作画布，添加并删除元素
        var slide = _targetCanvas;
        if (newElements.Any())
        {
            slide.Add(newElements);

            // The add is applied to the slide first and then recorded as an operation.
            _operations.Add(new AddElementsOperation(slide, newElements));
        }

        // 将自身不包含被全部擦除的元素删除
        toRemove.AddRange(selectedElements.Except(toRemove)
            .Where(temp =>
            {
                // Elements that are not split rely on IsFullyErased when they support it;
                // otherwise the outline's external bounds decide.
                if (temp is IFullyErasedSupport support)
                {
                    return support.IsFullyErased;
                }

                var bounds = temp.Outline.GetExternalBounds(true);
                // Both sides must be below 0.01, so bounds of 0.005 by 0.2 keep the element.
                return bounds.Width < 0.01 && bounds.Height < 0.01;
            }));

        if (toRemove.Any())
        {
            var operation = new RemoveElementsOperation(slide, toRemove);
            slide.Remove(toRemove);
            _operations.Add(operation);
        }
    }

    public override void EraseCore(IList<Point> points)
    {
        foreach (var point in points)
        {
            // Needs the mask created by OnErasingSectionStarted; each point is moved separately
            // with the current eraser size.
            _mask.MoveTexture(point, EraserSize);
        }
    }

    public override IOperation OnErasingCompleted()
    {
        if (_operations.Any())
        {
            // Operations gathered across all sections are combined; null means no section changed
            // anything.
            return new ElementCombinationOperation(_targetCanvas, _operations);
        }

        return null;
    }

    #endregion

}
