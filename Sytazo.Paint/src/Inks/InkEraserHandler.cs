/*
 * Erases ink strokes on one slide by hit-testing the eraser path against a shared stroke
 * collection and rebuilding each touched ink from what is left of its strokes. OnErasingStarted
 * must run first: it gathers the erasable inks and merges their temporary stroke containers into
 * one collection. Each section then builds a hit tester over that collection, and EraseCore feeds
 * it points. Every hit replaces the stroke with its surviving pieces in both the shared collection
 * and the owning ink's container, and records that ink. OnErasingCompleted swaps the recorded inks
 * for newly created ones, raises the events and returns an undoable operation, or null when
 * nothing changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Ink;
using Sytazo.Documents;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint.Inks;

/// <summary>
/// 笔迹专用橡皮擦处理器
/// </summary>
public class InkEraserHandler : EraserHandler
{
    /// <summary>
    /// 橡皮擦处理器所属的slide实例
    /// </summary>
    private readonly Slide _currentSlide;

    /// <summary>
    /// 增量笔划碰撞测试实例
    /// </summary>
    private IncrementalStrokeHitTester _incrementalStrokeHitTester;
    
    /// <summary>
    /// 包含当前slide中所有笔划组合的实例，由 <see cref="Inks"/> 集合决定
    /// </summary>
    private StrokeCollection _tempStrokeCollection;
    
    /// <summary>
    /// 构造经用 InkEraserHandler 实例
    /// </summary>
    /// <param name="currentSlide"></param>
    public InkEraserHandler(Slide currentSlide)
    {
        // The slide is stored as given; only SlideId tolerates null, while every erasing method
        // dereferences it directly.
        _currentSlide = currentSlide;
    }

    #region Implementation of EraserHandler

    /// <summary>
    /// Slide 实例的 Id 值，可能返回为 null；
    /// 如果指定的 Slide 为 null 请返回 null，否则返回 <see cref="Slide.Id"/>
    /// </summary>
    public override string SlideId => _currentSlide?.Id;
    
    /// <summary>
    /// 返回当前擦除器所删除的笔迹实例集合。
    /// </summary>
    public List<Ink> DeleteInks => AllRemovedInks;

    /// <summary>
    /// 橡皮擦处理器根据类型和目标画布情况下，创建的 <paramref name="Inks"/> 集合，
    /// 其中包含当前 Slide 下的所有笔迹 <see cref="Ink"/> 实例，
    /// 可供自定义橡皮擦处理是否擦划了笔迹实例
    /// </summary>
    private List<IErasableInk> Inks { get; set; }

    /// <summary>
    /// 在开始擦除之前执行的函数，可用于执行擦除前的初始化工作；
    /// 如果不想继续进行擦除操作，可调用 <see cref="EraserHandler.End(bool)" /> 函数
    /// </summary>
    public override void OnErasingStarted()
    {
        // Cast rather than OfType means any Ink on the slide that does not implement IErasableInk
        // throws InvalidCastException here; inks whose IsErasable is false are dropped and never
        // hit-tested.
        Inks = _currentSlide.Elements.OfType<Ink>()
            .Cast<IErasableInk>()
            .Where(temp => temp.IsErasable)
            .ToList();

        // A fresh list per gesture, so inks recorded by an earlier gesture are not removed again.
        AllRemovedInks = new List<Ink>();

        foreach (var ink in Inks)
        {
            // The containers are read only after every ink has been notified.
            ink.OnErasingStarted();
        }

        _tempStrokeCollection = new StrokeCollection();
        // Distinct compares container references, so a container shared by several inks has its
        // strokes merged into the hit-test collection only once.
        foreach (var collection in Inks.Select(temp => temp.TempInkContainer).Distinct())
        {
            _tempStrokeCollection.Add(collection);
        }
    }

    /// <summary>
    /// 笔迹擦除器完成擦除之后进行碰撞回退；
    /// 当一次笔划都未被擦除时，返回 null 表示框架层该橡皮擦不会有任何更改操作。
    /// </summary>
    /// <returns>返回擦除之后新增的墨迹笔划</returns>
    public override IOperation OnErasingCompleted()
    {
        OnPreviewErasingCompleted();

        // 在完成新的笔迹绘制后，由擦除功能添加到客体上的新笔划
        var newInks = new List<Element>();

        // OnStrokeHit records an ink once per hit stroke, so an ink hit three times appears three
        // times until this deduplication.
        AllRemovedInks = AllRemovedInks.Distinct().ToList();
        // Every entry came from Inks, which were already cast to IErasableInk, so this conversion
        // cannot fail.
        foreach (var eraseSensitive in AllRemovedInks.Select<Ink, IErasableInk>(temp => temp))
        {
            // New inks are created for all recorded inks before anything is removed from the
            // slide.
            newInks.AddRange(eraseSensitive.CreateNewInkOnErased());
        }

        // 由于是先调用 CreateNewInkOnErased 慨念方法，再将文件抛出到外面的。所以将代码放到这里添加
        _currentSlide.Add(newInks);

        // 将所有需要删除的笔迹实例从画布中删除
        foreach (var removedInk in AllRemovedInks.Where(_currentSlide.Contains))
        {
            // The Contains filter skips inks that are no longer on the slide, but AllRemovedInks
            // still lists them in the events and the returned operation.
            _currentSlide.Remove(removedInk);
        }

        // 由外面的接口分发的事件
        if (CanActivateEventHelper)
        {
            EraseEventHelper.OnEraseComplete(this, new EraseCompleteEventArgs
            {
                CurrentEraser = this,
                DeleteInks = AllRemovedInks.Cast<Element>().ToList(),
                NewInks = newInks,
                CurrentSlideId = _currentSlide?.Id,
                AttachedSlide = _currentSlide
            });
        }

        // RoutedEvent 事件
        _currentSlide.RaiseEvent(new InkErasingCompleteRoutedEventArgs(InkErasingEvents.InkErasingCompleteEvent,
            _currentSlide, this, AllRemovedInks.Cast<Element>().ToList(), newInks));

        // Every collected ink is notified, including inks that were never hit.
        foreach (var removedInk in Inks)
        {
            removedInk.OnErasingCompleted();
        }
        Inks.Clear();

        // 有任意一个修改则返回一个元素组合操作（用于撤销重做）
        if (AllRemovedInks.Any() ||
            newInks.Any())
        {
            // The new inks are already on the slide and the old ones are already removed, so the
            // returned operation records a change that has been applied rather than applying it.
            return new ElementCombinationOperation(_currentSlide, new IOperation[]
            {
                new AddElementsOperation(_currentSlide, newInks),
                new RemoveElementsOperation(_currentSlide, AllRemovedInks.ToArray())
            });
        }

        return null;
    }

    /// <summary>
    /// 在取消擦除的时候执行的操作
    /// </summary>
    public override void OnErasingCanceled()
    {
        // Unlike completion, cancelling adds and removes nothing on the slide and produces no
        // operation; emptying the recorded list also makes DeleteInks empty.
        InkTracer.LogTracer.Debug($" Cancel erase.", "[InkEraserHandler]");

        foreach (var removedInk in Inks)
        {
            removedInk.OnErasingCompleted();
        }
        Inks.Clear();
        AllRemovedInks.Clear();

        _currentSlide.RaiseEvent(new InkErasingCanceledRoutedEventArgs(InkErasingEvents.InkErasingCanceledEvent,
            _currentSlide, this));
    }

    /// <summary>
    /// 在擦除段开始的时候执行的操作
    /// </summary>
    /// <param name="point"></param>
    public override void OnErasingSectionStarted(Point point)
    {
        // 碰撞测试类
        _incrementalStrokeHitTester =
            _tempStrokeCollection.GetIncrementalStrokeHitTester(
                new RectangleStylusShape(EraserSize.Width, EraserSize.Height));

        // 碰撞测试完成时触发
        _incrementalStrokeHitTester.StrokeHit += OnStrokeHit;

        // 由外面的接口分发的事件
        if (CanActivateEventHelper)
        {
            // Sizes and coordinates are multiplied by 1000 and truncated to int, so a width of
            // 12.5 becomes 12500 and an X of 3.0004 becomes 3000.
            EraseEventHelper.OnEraseStart(this, new EraseStartEventArgs
            {
                CurrentEraser = this,
                Width = (int)(EraserSize.Width * 1000),
                Height = (int)(EraserSize.Height * 1000),
                AttachedSlide = _currentSlide,
                X = (int)(point.X * 1000),
                Y = (int)(point.Y * 1000)
            });
        }

        // RoutedEvent 事件
        _currentSlide.RaiseEvent(new InkErasingStartedRoutedEventArgs(InkErasingEvents.InkErasingStartedEvent,
            _currentSlide, this));
    }

    /// <summary>
    /// Valid only after OnErasingSectionStarted, which creates the hit tester used here; a later
    /// section builds a new one over the updated shared collection.
    /// </summary>
    public override void OnErasingSectionCompleted()
    {
        _incrementalStrokeHitTester.StrokeHit -= OnStrokeHit;
        _incrementalStrokeHitTester.EndHitTesting();
    }

    public override void EraseCore(IList<Point> points)
    {
        // WPF raises StrokeHit inside AddPoints, so OnStrokeHit runs and updates the collections
        // before this call returns.
        _incrementalStrokeHitTester.AddPoints(points);

        if (CanActivateEventHelper)
        {
            if (points.Any())
            {
                // Only the last point of the batch is reported to the event helper.
                var point = points.Last();
                EraseEventHelper.OnEraseRunning(this, new EraseRunningEventArgs
                {
                    CurrentEraser = this,
                    X = (int)(point.X * 1000),
                    Y = (int)(point.Y * 1000),
                    Width = (int)(EraserSize.Width * 1000),
                    Height = (int)(EraserSize.Height * 1000),
                    AttachedSlide = _currentSlide
                });
            }
        }
    }

    #endregion Implementation of EraserHandler

    /// <summary>
    /// 在此次鼠标/笔/触摸擦除中是否有笔迹被擦除，当只有一个笔迹被擦除并且只触发一次碰撞测试事件时，
    /// 该集合仍有可能只有一项<br></br>
    /// 该列表中的元素操作可能被撤销，因此只应该在必要时刻使用
    /// </summary>
    private List<Ink> AllRemovedInks { get; set; } = new();

    /// <summary>
    /// 当一个笔划被擦除时，此方法会被调用，因此方法不会同时调用多次，所以线程安全
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnStrokeHit(object sender, StrokeHitEventArgs e)
    {
        // A stroke that is still original is matched through InnerStroke; a piece left by an
        // earlier hit exists only in some ink's temporary container, so the second lookup is
        // needed.
        var result = Inks.FirstOrDefault(temp => temp.InnerStroke == e.HitStroke);
        if (result == null)
        {
            result = Inks.FirstOrDefault(temp => temp.TempInkContainer.Any(t => t == e.HitStroke));
            if (result == null)
            {
                // A hit stroke that belongs to no collected ink stops the erase with an exception.
                throw new ArgumentException("擦除的笔迹没有在当前Slide");
            }
        }

        // 擦除时，将擦除之后产生的新笔划保留
        var strokeCollection = e.GetPointEraseResults();
        // The surviving pieces, empty when the whole stroke lies under the eraser, replace the hit
        // stroke so later points and sections hit the pieces and not the erased original.
        _tempStrokeCollection.Add(strokeCollection);
        _tempStrokeCollection.Remove(e.HitStroke);
        result.TempInkContainer.Add(strokeCollection);
        result.TempInkContainer.Remove(e.HitStroke);
        ((Ink)result).InvalidateVisual();
        // Recorded once per hit; duplicates are removed in OnErasingCompleted.
        AllRemovedInks.Add((Ink)result);
    }
}
