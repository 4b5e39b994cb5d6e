/*
 * Extension methods that make a board or slide change and then record a matching operation in the
 * undo/redo stack, so each action becomes one undoable step. The element methods add or remove
 * through the service, the board or a target slide, optionally select and focus, and then insert
 * an AddElementsOperation or RemoveElementsOperation naming the affected slide. The slide methods
 * capture the current slide or index before acting, because each operation needs the state from
 * before the change. Navigation goes through ChangeSlide, which wraps any move in a
 * ChangeSlideOperation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sytazo.Documents;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;
using Sytazo.Paint.Operations;

namespace Sytazo.Paint;

/// <summary>
/// 板书服务和11.x的撤销重做系统结合
/// </summary>
public static class UndoRedoServiceExtensions
{
    #region 核心UndoRedo方法

    #region 添加元素方法

    /// <summary>
    /// 在当前幻灯页中添加一个元素，可以配置在完成插入后，自动*选中*新添加的元素，
    /// 并自动为增加的Element添加一条AddOperation到UndoRedo系统中
    /// </summary>
    public static void AddElementSmartly(this IBoardService service, Element element, bool isAutoSelectEnabled = true, bool isAutoFocused = true)
    {
        if (service == null)
        {
            throw new NullReferenceException(nameof(service));
        }

        if (element == null)
        {
            throw new ArgumentNullException(nameof(element));
        }

        // The operation below names CurrentSlide, read after the add, as the slide that now holds
        // the element.
        service.AddElement(element);
        if (isAutoSelectEnabled)
        {
            service.CurrentSlide.Select(new[] { element });
        }

        if (isAutoFocused)
        {
            service.CurrentSlide.Focus();
        }

        // Recording comes last, after the add, selection and focus are done.
        service.UndoRedo.Insert(new AddElementsOperation(service.CurrentSlide, element));
    }

    /// <summary>
    /// 在目标幻灯片添加一个元素，可以配置在完成插入后，自动*选中*新添加的元素，
    /// 并自动为增加的Element添加一条AddOperation到UndoRedo系统中
    /// </summary>
    public static void AddElementSmartly(this IBoardService service, Slide targetSlide, Element element, bool isAutoSelectEnabled = true, bool isAutoFocused = true)
    {
        if (service == null)
        {
            throw new NullReferenceException(nameof(service));
        }

        if (element == null)
        {
            throw new ArgumentNullException(nameof(element));
        }

        if (targetSlide == null)
        {
            throw new ArgumentNullException(nameof(targetSlide));
        }

        targetSlide.Add(element);
        // Selection and focus apply only when the target is the current slide; the undo entry is
        // recorded against targetSlide either way.
        if (service.CurrentSlide.Equals(targetSlide))
        {
            if (isAutoSelectEnabled)
            {
                service.CurrentSlide.Select(new[] { element });
            }

            if (isAutoFocused)
            {
                service.CurrentSlide.Focus();
            }
        }

        service.UndoRedo.Insert(new AddElementsOperation(targetSlide, element));
    }

    /// <summary>
    /// 为元素添加随机性后添加到当前幻灯片的中心
    /// </summary>
    public static void AddElementCenterRandomSmartly(this IBoardService service, Element element, bool isAutoSelectEnabled = true, bool isAutoFocus = true)
    {
        if (service == null)
        {
            throw new ArgumentNullException(nameof(service));
        }

        if (element == null)
        {
            throw new ArgumentNullException(nameof(element));
        }

        // The slide is captured now, so the Loaded handler positions the element and selects it on
        // the slide that was current when this method was called.
        var slide = service.CurrentSlide;
        // Next(-10, 5) gives an integer from -10 to 4; the same offset shifts both x and y, so the
        // element lands on a diagonal near the center.
        var random = new Random((int)DateTime.Now.Ticks).Next( -10, 5);
        // Centering needs ActualWidth and ActualHeight, which WPF sets only after layout, so
        // positioning waits for Loaded.
        element.Loaded += OnElementLoaded;
        void OnElementLoaded(object ss, RoutedEventArgs e)
        {
            // Example: a 1280x720 slide, a 200x100 element and an offset of -3 give x =
            // (1280-200)/2-3 = 537 and y = (720-100)/2-3 = 307.
            element.Location = new Point((slide.Width - element.ActualWidth)/ 2 + random, (slide.Height - element.ActualHeight)/ 2 + random);
            if (isAutoSelectEnabled)
            {
                slide.Select(new[] { element });
            }
            // Unsubscribing makes the handler run once, even if the element is unloaded and loaded
            // again.
            element.Loaded -= OnElementLoaded;
            // The undo entry is recorded only after the element has loaded, and it names
            // CurrentSlide at that moment rather than the captured slide.
            service.UndoRedo.Insert(new AddElementsOperation(service.CurrentSlide, element));
            if (isAutoFocus)
            {
                service.CurrentSlide.Focus();
            }
        }
        
        // The handler is attached before the element is added, so Loaded cannot fire before the
        // handler is subscribed.
        service.AddElement(element);
        // This focus happens right away; the handler focuses the slide again once the element has
        // loaded.
        if (isAutoFocus)
        {
            service.CurrentSlide.Focus();
        }
    }
    
    /// <summary>
    /// 在目标幻灯片添加一组元素，可以配置在完成插入后，自动*选中*新添加的元素，
    /// 并自动为增加的Element添加一条AddOperation到UndoRedo系统中
    /// 注意：一个AddElementOperation内包含所有elements ！
    /// </summary>
    public static void AddElementsSmartly(this IBoardService service, Slide targetSlide, IEnumerable<Element> elements, bool isAutoSelectEnabled = true)
    {
        if (service == null)
        {
            throw new NullReferenceException(nameof(service));
        }

        if (elements == null)
        {
            throw new ArgumentNullException(nameof(elements));
        }

        if (targetSlide == null)
        {
            throw new ArgumentNullException(nameof(targetSlide));
        }

        // The sequence is read once into an array, so Add, Select and the operation all get the
        // same elements and a lazy sequence is not enumerated several times.
        var ea = elements as Element[] ?? elements.ToArray();
        // An empty set returns early, so no empty AddElementsOperation is recorded.
        if (!ea.Any())
        {
            return;
        }

        targetSlide.Add(ea);
        // When the target is the current slide, it is focused even if selection is off; this
        // overload has no focus flag.
        if (service.CurrentSlide.Equals(targetSlide))
        {
            if (isAutoSelectEnabled)
            {
                service.CurrentSlide.Select(ea);
            }

            service.CurrentSlide.Focus();
        }

        // All elements share one operation, so one undo removes the whole group.
        service.UndoRedo.Insert(new AddElementsOperation(targetSlide, ea));
    }
    
    /// <summary>
    /// 在当前幻灯片添加一组元素，可以配置在完成插入后，自动*选中*新添加的元素，
    /// 并自动为增加的Element添加一条AddOperation到UndoRedo系统中
    /// 注意：一个AddElementOperation内包含所有elements ！
    /// </summary>
    public static void AddElementsSmartly(this IBoardService service, IEnumerable<Element> elements, bool isAutoSelectEnabled = true)
    {
        if (service == null)
        {
            throw new NullReferenceException(nameof(service));
        }

        if (elements == null)
        {
            throw new ArgumentNullException(nameof(elements));
        }

        // The input is read once into an array for the same reason as in the target-slide
        // overload.
        var ea = elements as Element[] ?? elements.ToArray();
        if (!ea.Any())
        {
            return;
        }

        service.AddElements(ea);
        if (isAutoSelectEnabled)
        {
            service.CurrentSlide.Select(ea);
        }

        // Focus is always given here, whatever isAutoSelectEnabled is.
        service.CurrentSlide.Focus();

        service.UndoRedo.Insert(new AddElementsOperation(service.CurrentSlide, ea));
    }
    
    /// <summary>
    /// 在当前页面下的Board单独添加元素
    /// </summary>
    public static void AddElementsSmartly(this Board board, IEnumerable<Element> elements, bool isAutoSelectEnabled = true)
    {
        // Works on a Board directly: it adds to the board's current slide and records through its
        // UndoRedoProvider instead of a service's UndoRedo.
        if (board == null)
        {
            throw new NullReferenceException(nameof(board));
        }

        if (elements == null)
        {
            throw new ArgumentNullException(nameof(elements));
        }

        var ea = elements as Element[] ?? elements.ToArray();
        if (!ea.Any())
        {
            return;
        }
        
        board.CurrentSlide.Add(ea);
        if (isAutoSelectEnabled)
        {
            board.CurrentSlide.Select(ea);
        }

        board.CurrentSlide.Focus();
        
        // One operation holds every element, so one undo reverts the whole batch.
        board.UndoRedoProvider.Insert(new AddElementsOperation(board.CurrentSlide, ea));
    }
    #endregion

    #region 移除元素方法

    /// <summary>
    /// 在当前幻灯页中移除一个元素，
    /// 并自动为移除的Element添加一条RemoveOperation到UndoRedo系统中
    /// </summary>
    public static void RemoveElementSmartly(this IBoardService service, Element element)
    {
        if (service == null)
        {
            throw new NullReferenceException(nameof(service));
        }

        if (element == null)
        {
            throw new ArgumentNullException(nameof(element));
        }

        service.RemoveElement(element);

        // The operation is created after the removal and names CurrentSlide as the slide the
        // element was taken from.
        service.UndoRedo.Insert(new RemoveElementsOperation(service.CurrentSlide, element));
    }

    /// <summary>
    /// 在当前幻灯页中移除一组元素，
    /// 并自动为移除的Element添加一条RemoveOperation到UndoRedo系统中
    /// </summary>
    public static void RemoveElementsSmartly(this IBoardService service, IEnumerable<Element> elements)
    {
        if (service == null)
        {
            throw new NullReferenceException(nameof(service));
        }

        if (elements == null)
        {
            throw new ArgumentNullException(nameof(elements));
        }

        // An empty set returns before anything is removed, so no empty RemoveElementsOperation is
        // recorded.
        var ea = elements as Element[] ?? elements.ToArray();
        if (!ea.Any())
        {
            return;
        }

        service.RemoveElements(ea);

        service.UndoRedo.Insert(new RemoveElementsOperation(service.CurrentSlide, ea));
    }
    
    
    /// <summary>
    /// 移除一组元素，返回RemoveElementsOperation
    /// </summary>
    public static IOperation RemoveElementsAndReturnOperation(this IBoardService service, IEnumerable<Element> elements)
    {
        if (service == null)
        {
            throw new NullReferenceException(nameof(service));
        }

        if (elements == null)
        {
            throw new ArgumentNullException(nameof(elements));
        }

        // The input is read once into an array, so the removal and the returned operation refer to
        // the same elements.
        var ea = elements as Element[] ?? elements.ToArray();
        if (!ea.Any())
        {
            // Returns null rather than an operation when there is nothing to remove, so a caller
            // must check before inserting the result.
            return null;
        }

        service.RemoveElements(ea);

        // The operation is returned but not inserted, so the caller decides whether to put it into
        // the undo stack.
        return new RemoveElementsOperation(service.CurrentSlide, ea);
    }

    #endregion
    
    #region 幻灯片方法

    /// <summary>
    /// 插入幻灯片，并同步创建一个SlidesCombinationOperation
    /// IBoardService在原有的插入后跳转同时，添加UndoRedo内容
    /// </summary>
    public static void InsertAndGoToNewSlideSmartly(this IBoardService service, Slide slide)
    {
        // oldSlide must be read before InsertAndGoToNewSlide runs, because after the call
        // CurrentSlide is the new slide.
        var oldSlide = service.CurrentSlide;
        service.InsertAndGoToNewSlide(slide);
        // Bundling the insert and the slide change means one undo reverts both. CurrentSlideIndex
        // is read after the move, so it is the index of the slide that is now current.
        var operation = new SlidesCombinationOperation(new []{slide.Id}, service.Board,
            new InsertSlideOperation(service, slide, service.CurrentSlideIndex),
            new ChangeSlideOperation(service, oldSlide, slide));
        service.UndoRedo.Insert(operation);

    }

    /// <summary>
    /// 在当前幻灯片之后插入幻灯片
    /// </summary>
    public static void InsertAtNextPositionAndGoToNewSlideSmartly(this IBoardService service, Slide slide)
    {
        var oldSlide = service.CurrentSlide;
        var index = service.CurrentSlideIndex;
        // index + 1 puts the new slide right after the current one: with the current slide at
        // index 2, the new slide goes to 3.
        service.InsertSlide(slide, index + 1);
        service.GoToSlide(slide);
        var operation = new SlidesCombinationOperation(new []{slide.Id}, service.Board,
            new InsertSlideOperation(service, slide, service.CurrentSlideIndex),
            new ChangeSlideOperation(service, oldSlide, slide));
        service.UndoRedo.Insert(operation);
       
    }

    /// <summary>
    /// 在某索引位直接插入幻灯片，并同步新建SlidesCombinationOperation
    /// </summary>
    public static void InsertAndGoToNewSlideSmartly(this IBoardService service, Slide slide, int index)
    {
        var oldSlide = service.CurrentSlide;
        // Here the caller chooses the position; the index recorded below is still read from
        // CurrentSlideIndex after GoToSlide.
        service.InsertSlide(slide, index);
        service.GoToSlide(slide);
        var operation = new SlidesCombinationOperation(new []{slide.Id}, service.Board,
            new InsertSlideOperation(service, slide, service.CurrentSlideIndex),
            new ChangeSlideOperation(service, oldSlide, slide));
        service.UndoRedo.Insert(operation);
    }

    public static void DeleteSlideSmartly(this IBoardService service, Slide slide)
    {
        // The position is read before deletion, while the slide is still in Slides.
        // DeleteSlideInfo keeps that index so undo can restore the slide where it was.
        var index = service.Slides.IndexOf(slide);
        service.DeleteSlide(slide);
        // Only the deletion is recorded; any change of current slide that the delete causes gets
        // no ChangeSlideOperation of its own.
        var operation = new DeleteSlidesOperation(service.Board, service, new List<DeleteSlideInfo> { new DeleteSlideInfo(index, slide) });
       
        service.UndoRedo.Insert(operation);
    }
    
    /// <summary>
    /// IBoardService在原有的GoToNextSlide后，添加ChangeSlideOperation并添加至UndoRedo
    /// </summary>
    public static void GoToNextSlideSmartly(this IBoardService service)
    {
        // The navigation call is passed as a delegate, so ChangeSlide can read CurrentSlide both
        // before and after it.
        ChangeSlide(service, service.GoToNextSlide);
    }

    /// <summary>
    /// GoToPreviousSlide方法的UndoRedo版本
    /// </summary>
    public static void GoToPreviousSlideSmartly(this IBoardService service)
    {
        ChangeSlide(service, service.GoToPreviousSlide);
    }

    /// <summary>
    /// GoToSlide方法的UndoRedo版本
    /// </summary>
    public static void GoToSlideSmartly(this IBoardService service, Slide slide)
    {
        // The lambda captures slide, so the same target is used when ChangeSlide invokes it.
        ChangeSlide(service, () => service.GoToSlide(slide));
    }
    
    /// <summary>
    /// GoToSlide方法的UndoRedo版本
    /// </summary>
    public static void GoToSlideSmartly(this IBoardService service, int index)
    {
        // The lambda captures index, so the same target is used when ChangeSlide invokes it.
        ChangeSlide(service, () => service.GoToSlide(index));
    }
    
    /// <summary>
    /// Reads CurrentSlide before and after act and records the pair. If act leaves the current
    /// slide where it was, the operation holds the same slide as both old and new.
    /// </summary>
    private static void ChangeSlide(IBoardService service, Action act)
    {
        var oldSlide = service.CurrentSlide;
        act();
        var newSlide = service.CurrentSlide;
        var operation = new ChangeSlideOperation(service, oldSlide, newSlide);
        service.UndoRedo.Insert(operation);
    }
    

    #endregion

    #endregion
}
