/*
 * Turns pen contacts into move, rotate and scale gestures on the elements behind an adapter, by
 * feeding pen positions into a ManipulationProcessor2D. Stylus down, move and up events keep a map
 * of pen positions keyed by device id and pass it to the processor. The processor's Started event
 * registers the adapter, and each Delta checks thresholds and picks one gesture mode. The first
 * delta that passes a threshold opens the undo transaction and the recording builder and, where
 * allowed, duplicates the elements before the transform is applied. Completion snaps angles,
 * raises end events, records and commits the operation and then resets all state through
 * CleanState, while cancelling rolls the transaction back and undoes the duplication. The
 * transaction, the list of clones and the queue of cloned adapters are static, so every handler
 * instance shares them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Sytazo.Paint.Framework;
using Sytazo.Linq;
using Sytazo.Paint.Framework.Operations;
using Sytazo.Windows.Input;
using Sytazo.ComponentModel;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Documents;
using Sytazo.Paint.Features.Actions;
using Sytazo.Paint.Features.Elements;
using Sytazo.Windows.Mathematics;
using Sytazo.Paint.Features.Settings;
using Sytazo.Paint.Framework.Animations;
using Sytazo.Paint.Framework.Level;
using Sytazo.Paint.Framework.Settings;
using Point = System.Windows.Point;
using Vector = System.Windows.Vector;
using System.Windows.Input.Manipulations;

namespace Sytazo.Paint.Features.Transformation.Manipulation;

/// <summary>
/// 描述变换的控制器，用于处理变换相关的逻辑。
/// </summary>
public class ElementManipulationOnStylusHandler
{
    /// <summary>
    /// 创建变换的控制器。
    /// </summary>
    /// <param name="getSlide">获取当前的页面的方法。</param>
    /// <param name="getHost">获取目标适配器的方法。</param>
    public ElementManipulationOnStylusHandler(Func<Slide> getSlide, Func<object, IElementManipulationAdapter> getHost)
    {
        this.getSlide = getSlide;
        // Caches the first page so CurrentSlide has a fallback whenever getSlide returns null.
        slide = this.getSlide();
        this.getHost = getHost;
        // The processor starts with no supported manipulations. OnStylusDown switches it to All
        // only after the pen lands on an adapter that can manipulate.
        manipulationProcessor = new ManipulationProcessor2D(Manipulations2D.None);
        // Routes the processor's lifecycle into the Started, Delta and Completed handlers below,
        // which resolve the adapter from the stored host sender.
        manipulationProcessor.Started += ManipulationProcessor2D_Started;
        manipulationProcessor.Delta += ManipulationProcessor2D_Delta;
        manipulationProcessor.Completed += ManipulationProcessor2D_Completed;
    }

    #region private

    /// <summary>
    /// 获取目标适配器的方法，每次调用都应当返回正确的适配器。
    /// </summary>
    private readonly Func<object, IElementManipulationAdapter> getHost;

    /// <summary>
    /// 获取当前的页面的方法，每次调用都应当返回当前正确的页面。
    /// </summary>
    private readonly Func<Slide> getSlide;

    /// <summary>
    /// Last non-null page seen through CurrentSlide; later reads fall back to it.
    /// </summary>
    private Slide slide;

    /// <summary>
    /// 当前的变换的页面。
    /// </summary>
    private Slide CurrentSlide => getSlide() is { } current ? (slide = current) : slide;

    /// <summary>
    /// 获取是否正在进行的操作。
    /// </summary>
    [CanBeNull]
    static IUndoRedoTransaction operation;

    /// <summary>
    /// Clones to reselect when the gesture completes; filled only when a cloned adapter reported
    /// itself selected.
    /// </summary>
    private readonly List<Element> selectedElements = [];

    /// <summary>
    /// Overwritten by every adapter that gets cloned, so reselection at completion follows the last
    /// one.
    /// </summary>
    private bool isSelected;

    /// <summary>
    /// Chosen once per gesture on the first qualifying delta and reset to None on completion or
    /// cancel, which locks a gesture into a single kind of transform.
    /// </summary>
    private TransformMode manipulateMode;

    /// <summary>
    /// Static, so clones made by any handler instance collect here; CleanState on any instance
    /// empties it, and UndoDuplication removes these elements from the page on cancel.
    /// </summary>
    private static readonly List<Element> autoCloned = [];
    /// <summary>
    /// Snapshot of the originals that were cloned; UndoDuplication only acts when both this and the
    /// clone list are non-empty.
    /// </summary>
    private readonly List<Element> autoClonedToRestore = [];
    /// <summary>
    /// Original and copy pairs, used to hand animations and the clone right back to the original.
    /// </summary>
    private readonly List<(Element origin, Element duplication)> autoClonedPairs = [];
    /// <summary>
    /// Adapters whose targets were appended to the builder; the Contains check keeps any adapter
    /// from being appended twice.
    /// </summary>
    private readonly List<IElementManipulationAdapter> adaptersInBuilder = [];
    /// <summary>
    /// Adapters in the current gesture with their per-gesture state. Completion waits until this is
    /// empty before recording and committing.
    /// </summary>
    private readonly Dictionary<IElementManipulationAdapter, TransformingAdapterData> transformingElements = [];
    /// <summary>
    /// 完成变换的目标适配器集合。适配器集合里的项都有可能在未来生成记录。
    /// <para>
    /// 无论变换是否由集合里的适配器启动。只要集合里面有一个适配器，那么操作的完成就应该在未来的某个适配器上添加撤销恢复任务。
    /// </para>
    /// </summary>
    private readonly List<IElementManipulationAdapter> adaptersCompleted = [];
    /// <summary>
    /// Static queue of adapters already cloned in this gesture. Delta skips cloning for hosts in
    /// it, and CompleteOperation commits only when it is empty.
    /// </summary>
    private static readonly List<IElementManipulationAdapter> adaptersManipulationQueue = [];


    /// <summary>
    /// Resolved once per handler; every use checks for null, so animation transfer is skipped when
    /// no provider exists.
    /// </summary>
    private readonly IElementAnimationProvider animationProvider =
        InterfaceCreator.GetInterfaceInstance<IElementAnimationProvider>();


    private ManipulationProcessor2D manipulationProcessor;
    /// <summary>
    /// True from the first accepted pen down until the last pen lifts. Later pens join the gesture
    /// without picking a new host.
    /// </summary>
    private bool isManipulationLaunched;
    /// <summary>
    /// Element the pen positions are read relative to; set at launch and cleared when the last pen
    /// lifts.
    /// </summary>
    private IInputElement eventContainer;
    /// <summary>
    /// Sender from the first pen down. The processor callbacks carry no sender for the adapter, so
    /// they resolve it from this.
    /// </summary>
    private object host;
    /// <summary>
    /// Timestamp last passed to the processor, kept so each later call uses a strictly larger one;
    /// 0 between gestures.
    /// </summary>
    private int manipulation2DTime;

    /// <summary>
    /// 当前的变换记录构建器。变换记录开始时应该由首个适配器创建，变化记录完成时应该由首个业务方来记录。
    /// </summary>
    private TransformElementsOperation.Builder? builder;


    /// <summary>
    /// 获取当前的屏幕变换。
    /// </summary>
    private double GetCurrentScale() => ((Board)CurrentSlide.Parent).ContentScale;


    /// <summary>
    /// 准备开始进行变换。
    /// </summary>
    private void PrepairForStarted(IElementManipulationAdapter host)
    {
        // A null host throws in debug builds and is otherwise ignored.
        if (host == null)
        {
            if (DebuggingProperties.IsDebug) throw new ArgumentNullException(nameof(host));
            return;
        }

        var isFirstAdapter = false;

        //开启了一个事物
        var undoRedoProvider = Board.GetUndoRedoProvider(CurrentSlide);
        // A transaction opens only when none is open, and the field is static. Without an undo
        // provider it stays null, so nothing is recorded or committed.
        if (operation is null && undoRedoProvider is not null)
        {
            //撤销栈成功开启了事务
            operation = undoRedoProvider.BeginTransaction();
        }

        // A null builder marks the start of a new recorded gesture, so the adapter that creates it
        // counts as the first.
        if (builder is null)
        {
            isFirstAdapter = true;
            builder = new TransformElementsOperation.Builder(CurrentSlide);
        }

        if (!adaptersInBuilder.Contains(host))
        {
            builder.AppendRecordingSource(host.Targets);
            adaptersInBuilder.Add(host);
        }

        // Delta calls this only for hosts not yet in this list, which keeps one entry per adapter.
        adaptersCompleted.Add(host);

        // Only the first adapter sets IsTransforming. NotifyCompleted and OnManipulationCanceled
        // check it before sending end notifications.
        if (isFirstAdapter)
        {
            Transformer.GetTransformer(CurrentSlide).IsTransforming = true;
        }

        // Start arguments list the targets of every adapter in the builder so far, not only this
        // host's.
        var targets = adaptersInBuilder.SelectMany(x => x.Targets).ToArray();
        var args = new ManipulateStartRoutedEventArgs(getSlide(), targets);
        // The adapter and its transform-sensitive targets hear about the start before the routed
        // event reaches the page.
        host.NotifyStarted(args);
        host.Targets.OfType<ITransformSensitive>().ToArray().ForEach(
            t => t.TransformStarted(args));

        // An adapter joining a gesture already under way is announced through
        // TransformAppendedEvent instead, so listeners can tell a join from a fresh start.
        if (!isFirstAdapter)
        {
            args.RoutedEvent = Transformer.TransformAppendedEvent;
        }

        // The page comes from getSlide rather than CurrentSlide, so it can be null. Release builds
        // then skip the routed event.
        var slide = args.Slide;
        if (slide == null)
        {
            if (DebuggingProperties.IsDebug)
            {
                throw new ArgumentException("变换过程发现找不到页面，请将小王拉过去");
            }
        }
        else
        {
            slide.RaiseEvent(args);
        }
    }

    /// <summary>
    /// 准备克隆以便撤销。克隆的所有的元素。
    /// </summary>
    /// <param name="host">要克隆的作用的元素。</param>
    private void PrepairForClone(IElementManipulationAdapter host)
    {
        //完成克隆的后续的工作，克隆得到新的元素加入领域
        var elementPairs = new List<(Element origin, Element duplication)>();
        // When CanClone is false nothing happens and the host never joins the queue, so each later
        // delta comes back here to the same no-op.
        if (host.CanClone)
        {
            //克隆得到重构后的元素集合
            List<Element> saveToRedo = host.Targets.Select(
                    x =>
                    {
                        // The Select is lazy and only runs when ToList materialises it, so any
                        // exception thrown here surfaces there.
                        var clone = x.GetCounterpartWithoutOffset(true);

                        #region 动效信息重构

                        if (clone is null)
                        {
                            // Originals already handed over get their animations and their right
                            // to clone back before the pass aborts.
                            elementPairs.ForEach(GiveBackToOrigin);
                            throw new InvalidOperationException(
                                $"处理克隆时，发现元素{x.GetType()}:{x}不可克隆，或者没有相应saveinfo");
                        }

                        //将原元素的动效转移到克隆得到的元素上
                        if (animationProvider is not null)
                        {
                            // The original's animations are moved to the copy: each Owner is
                            // reassigned, the list is registered on the clone, and then the
                            // original's list is cleared.
                            var animations = animationProvider.GetAnimations(x);
                            foreach (var animation in animations)
                            {
                                animation.Owner = clone;
                            }
                            animationProvider.AddAnimations(clone, animations);

                            //新建的对象动效不应该加到被克隆的对象
                            animationProvider.GetAnimations(x).Clear();
                        }

                        #endregion

                        #region 操作信息重构

                        // The copy takes over the right to be cloned and the original gives it up;
                        // GiveBackToOrigin reverses the original's side.
                        clone.SetCanClone(true);
                        x.SetCanClone(false);

                        #endregion

                        elementPairs.Add((x, clone));
                        return clone;
                    }
                )
                .ToList();
            // Originals are taken before the page changes, for the duplication operation and for
            // cancel.
            List<Element> originTargetsSnapshot = host.Targets.ToList();
            //加入页面集合
            CurrentSlide.Add(saveToRedo);
            //交换页面图层
            LevelMoveResultCollection? levelMoveResults = null;
            // Each pair swaps layer positions, and the results are combined into one collection so
            // the duplication operation can account for all of them together.
            foreach (var (origin, duplication) in elementPairs)
            {
                levelMoveResults = LevelMoveResultCollection.Combine(
                    levelMoveResults,
                    CurrentSlide.LevelStorage.ExchangeLevel(origin, duplication)
                );
            }

            // The duplication goes into the open transaction, so undo removes the copy together
            // with the movement. Without a transaction, which the start step opens when it can,
            // nothing is recorded.
            operation?.Insert(
                new ElementsDuplicationOperation(
                    CurrentSlide, originTargetsSnapshot, saveToRedo, elementPairs, levelMoveResults)
            );

            // Kept for OnManipulationCanceled, which removes the copies and restores the
            // originals.
            autoClonedToRestore.AddRange(originTargetsSnapshot);
            autoCloned.AddRange(saveToRedo);
            autoClonedPairs.AddRange(elementPairs);

            isSelected = host.IsSelected;
            if (isSelected) selectedElements.AddRange(saveToRedo);

            // Queuing the host stops later deltas from cloning it again within this gesture.
            adaptersManipulationQueue.Add(host);
        }
    }


    /// <summary>
    /// 取消正在执行变换。
    /// </summary>
    public void OnManipulationCanceled()
    {
        // Clearing the mode lets the next gesture choose its mode afresh.
        manipulateMode = TransformMode.None;
        // The builder returns the recorded elements to their state from before the gesture.
        builder?.CancelAndRestore();

        //没有提前结束的话，还是要告诉操作已经取消
        var elements = adaptersInBuilder.SelectMany(x => x.Targets).ToArray();
        // End arguments list the targets of every adapter in the builder.
        var args = new ManipulateEndRoutedEventArgs(getSlide(), elements);

        try
        {
            // End notifications are sent only if the gesture actually started, meaning some
            // adapter passed a threshold.
            if (Transformer.GetTransformer(CurrentSlide).IsTransforming)
            {
                adaptersCompleted.ForEach(x => { x?.NotifyCompleted(); });
                // Sensitive targets are taken from adapters still transforming, whereas the
                // adapter notifications go to every adapter that started.
                transformingElements.Keys.SelectMany(x => x.Targets).OfType<ITransformSensitive>().ToArray().ForEach(
                    t => t.TransformCompleted(args));

                var slide = args.Slide ?? CurrentSlide;
                if (slide == null)
                {
                }
                else
                {
                    slide.RaiseEvent(args);
                }
            }

            // The transaction is rolled back first, and then the copies leave the page and the
            // originals regain their animations.
            if (operation != null)
            {
                operation.Rollback();
                UndoDuplication();
            }
        }
        finally
        {
            // Runs in finally, so state is reset even when a notification or rollback throws.
            CleanState();
        }
    }

    /// <summary>
    /// 清理状态，可能在取消或者直接完成的情况下。
    /// <para>
    /// 该方法的设计是为了无论是取消或者完成关闭时都有一个在状态回归的时候调用的方法。
    /// </para>
    /// </summary>
    private void CleanState()
    {
        //恢复时，要确保内部的适配器没有占有鼠标
        adaptersInBuilder.OfType<UIElement>().ForEach(element => DeviceInput.ReleaseDeviceCapture(element));


        // Ends the page's transforming flag and resumes the mouse promotion that Started may have
        // suspended.
        Transformer.GetTransformer(CurrentSlide).IsTransforming = false;
        PaintInputManager.SuspendMousePromotion = false;

        // Every per-gesture collection is emptied. Because several of them are static, this also
        // discards data gathered by other handler instances.
        transformingElements.Clear();
        adaptersInBuilder.Clear();
        adaptersCompleted.Clear();
        
        isSelected = false;

        //清空变换记录构建器
        builder = null;

        //清空待生成记录的适配器队列
        adaptersManipulationQueue.Clear();
        //清空自动克隆的记录，撤销时，自动克隆也会被撤销
        autoCloned.Clear();
        // Pairs and originals are dropped together with the clone list, so a later cancel has
        // nothing left to undo.
        autoClonedPairs.Clear();
        autoClonedToRestore.Clear();
        // Reselection data goes too, so the next gesture starts with no pending selection.
        selectedElements.Clear();

        // Selection boxes are redrawn to match the elements' final or restored geometry.
        CurrentSlide.RefreshSelectionBoxes();

        // Dropping the static transaction lets the next gesture on any instance open a new one.
        operation = null;
        // Page elements may respond to input again after Started turned that off.
        CleanElementCannotRespond();
    }

    /// <summary>
    /// 完成当前元素的变换。
    /// </summary>
    /// <param name="sender">响应的变换元素。</param>
    /// <param name="e">事件附带的参数。</param>
    public void OnManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
    {
        // Clearing the mode lets the next gesture choose its mode afresh.
        manipulateMode = TransformMode.None;

        // An unknown sender with no adapter is ignored.
        var host = getHost(sender);
        if (host is null)
        {
            return;
        }

        // An adapter that is not tracked throws if others are still transforming; if none are, the
        // call does nothing.
        if (!transformingElements.TryGetValue(host, out var data))
        {
            var count = transformingElements.Count;
            if (count > 0)
            {
                throw new KeyNotFoundException($"结束手势变换时，未找到变换中的元素。这意味着结束手势的操作无法正常完成。剩余个数：{count}。");
            }
            else if (count == 0)
            {
                return;
            }
        }

        // Angle snapping and the adapter's own completion happen before it leaves the tracked set.
        NotifyCompleted(host, data);

        // Removing the host here makes the emptiness checks in the two calls below see it as
        // finished.
        transformingElements.Remove(host);

        if (adaptersManipulationQueue.Contains(host))
        {
            adaptersManipulationQueue.Remove(host);
        }

        // End events go out before recording, because handlers can suppress elements from the
        // record.
        RaiseManipulationCompleted(host);

        // Records and commits only once no adapter is left transforming.
        CompleteOperation();
    }

    /// <summary>
    /// 只完成一个适配器的元素。并不提交操作。
    /// </summary>
    /// <param name="host">适配器。</param>
    /// <param name="data">数据。</param>
    private void NotifyCompleted(IElementManipulationAdapter host, TransformingAdapterData data)
    {
        //提前检查，如果没有在变换，就什么也不需要做
        if (!Transformer.GetTransformer(CurrentSlide).IsTransforming)
        {
            // With no gesture started there is nothing to snap or finish.
            return;
        }

        //角度接近的时候将当前的角度调节到90的整数倍
        // Elements that were already off a multiple of 90 degrees (within 1 degree) also snap.
        if (data is not null && (data.HasRotated || !Nearly.Equals(Math.IEEERemainder(host.Rotation, 90), 0, 1)))
        {
            host.AlignAngle((originAngle, align) =>
            {
                // The angle snaps to the nearest common angle only when the difference is below
                // the board's align threshold, which falls back to 0 when the adapter has no
                // targets.
                var (common, difference) = SelectionRotateTransformer.FindNearestAngle(originAngle);
                var threshold = host.Targets.FirstOrDefault()?.GetSettings<ThresholdBoardSettings>()
                    .ManipulationRotateAlignThreshold ?? 0;
                if (difference < threshold)
                {
                    align(common);
                }
            });
        }

        // Only adapters that started and can still manipulate receive the completion notification.
        if (host.CanManipulate && adaptersCompleted.Contains(host))
        {
            host.NotifyCompleted();
        }
    }

    /// <summary>
    /// 触发操作完成，参数是不完整的。
    /// </summary>
    /// <param name="host">发起者，也升级为主角适配器。</param>
    private void RaiseManipulationCompleted(IElementManipulationAdapter host)
    {
        // Arguments cover every adapter in the builder and carry a relative matrix.
        var elements = adaptersInBuilder.SelectMany(x => x.Targets).ToArray();
        var args = new ManipulateEndRoutedEventArgs(CurrentSlide, elements)
        {
            IsAbsoluteMatrix = false
        };

        // Each adapter's sensitive targets are notified once, because the host leaves the started
        // list here.
        if (adaptersCompleted.Contains(host))
        {
            adaptersCompleted.Remove(host);

            host.Targets.OfType<ITransformSensitive>().ToArray().ForEach(t => t.TransformCompleted(args));
        }

        //判断是否所有的在变换的元素都完成了变换
        if (builder is not null && !transformingElements.Any())
        {
            // The routed end event fires only when the last tracked adapter finishes while a
            // builder exists.
            args.Slide.RaiseEvent(args);
        }

        // Elements that handlers listed as suppressed are removed from recording before the
        // builder builds its record.
        builder?.IgnoreRecordingSource([.. args.ElementsThatOperationHasSuppressed]);
    }

    /// <summary>
    /// 按条件完成一次变换，创建操作记录。该方法只对操作的记录有效。
    /// <para>
    /// 当所有适配器被记录之后构建一次完成的操作。
    /// </para>
    /// </summary>
    private void CompleteOperation()
    {
        // Adapters still transforming keep the operation open.
        if (transformingElements.Any())
        {
            return;
        }

        //Assert操作存在，事务存在，并且有元素的变化才生成操作
        if (builder is not null && operation is not null && builder.AnyElementsChanged)
        {
            //提前先记录一下信息，因为CleanState会清空building
            var op = builder.RecordTarget();

            #region 创建一个操作信息

            // The recorded transform joins the same transaction that may already hold the
            // duplication, so one undo reverts both.
            operation.Insert(op);

            #endregion
        }


        //防止修复点再有其他的操作记录
        if (!adaptersManipulationQueue.Any())
        {
            // The commit waits while the static queue still lists a cloned adapter.
            operation?.Commit();
        }

        //处理克隆的元素作为选中态元素的逻辑
        if (isSelected)
        {
            // When the last cloned adapter was selected, the copies become the selection.
            CurrentSlide.Select(selectedElements);
        }

        //清理状态一次变换操作结束
        CleanState();
    }


    /// <summary>
    /// 撤销自动的克隆。
    /// </summary>
    private void UndoDuplication()
    {
        // Both lists must be non-empty, so a gesture that never cloned skips this.
        if (autoCloned.Any() && autoClonedToRestore.Any())
        {
            //设置原本的元素为可克隆的状态
            autoClonedPairs.ForEach(GiveBackToOrigin);

            //移除自动变换的克隆的领域
            CurrentSlide.Remove(autoCloned);
        }
    }

    /// <summary>
    /// Moves the copy's animations back onto the original and restores the original's clone right.
    /// The copy's own list and flag are left untouched.
    /// </summary>
    private void GiveBackToOrigin((Element origin, Element duplication) pair)
    {
        var (origin, duplication) = pair;

        #region 动效信息撤销

        if (animationProvider is not null)
        {
            var animations = animationProvider.GetAnimations(duplication);
            foreach (var animation in animations)
            {
                animation.Owner = origin;
            }

            animationProvider.AddAnimations(origin, animations);
        }

        #endregion

        #region 操作信息撤销

        origin!.SetCanClone(true);

        #endregion
    }

    #region RawInput模式下处理逻辑

    /// <summary>
    /// Marks every element on the page as unable to respond to device input while a gesture runs. A
    /// null entry throws.
    /// </summary>
    private void SetElementCannotRespond()
    {
        if (CurrentSlide == null)
        {
            throw new InvalidOperationException(
                $"不能在模式结束或没有加入Board之前调用ElementManipulationHandler.{nameof(SetElementCannotRespond)}方法 {nameof(CurrentSlide)}=null");
        }

        foreach (var element in CurrentSlide.Elements)
        {
            if (element != null)
            {
                element.SetValue(DeviceInputSource.CanRespondProperty, false);
            }
            else
            {
                throw new ArgumentException($"在页面里面存在元素是空 CurrentSlide.Elements 存在一项是空");
            }
        }
    }

    /// <summary>
    /// Clears the local value set above rather than writing true, which restores whatever value
    /// applied before.
    /// </summary>
    private void CleanElementCannotRespond()
    {
        foreach (var element in CurrentSlide.Elements)
        {
            element.ClearValue(DeviceInputSource.CanRespondProperty);
        }
    }

    #endregion


    #region 平滑处理部分

    /// <summary>
    /// Calls to this method compile away unless that exact symbol is defined.
    /// </summary>
    [Conditional("DEBUG_取消注释这句话调试元素移动")]
    private void Trace(string str)
    {
    }

    #endregion
    #endregion

    /// <summary>
    /// 元素是否正在变换。
    /// </summary>
    public bool IsInManipulation => stylusPoints.Count != 0;


    /// <summary>
    /// Pen device id mapped to its last position relative to eventContainer. Every processor update
    /// sends all of these as manipulators.
    /// </summary>
    private readonly Dictionary<int, (double, double)> stylusPoints = [];
    
    /// <summary>
    /// 按下笔。
    /// </summary>
    /// <param name="sender">发送者。</param>
    /// <param name="e">事件参数。</param>
    public void OnStylusDown(object sender, StylusDownEventArgs e)
    {
        var timestamp = e.Timestamp;//e是timestamp获取的顺序有点混乱，但是整体上是时间顺序的，只有间隔导致的超前乱序无法恢复，导致了计算的反向速度无法达到预期。
        // Down events are nudged to one tick after the last processed time so the processor sees
        // increasing times, for example a last time of 1000 and an event time of 998 gives 1001.
        if (timestamp <= manipulation2DTime)
        {
            timestamp = manipulation2DTime + 1;
        }

        StylusPoint stylusPoint = e.GetStylusPoints(eventContainer).FirstOrDefault();

        #region 开始变换

        if (CurrentSlide.Parent is Board board)
        {
            // A board setting decides whether this contact manipulates at all; rejected contacts
            // are not tracked.
            if (board.GetSettings<ManipulationOnStylusBoardSettings>().CanManipulationFunc(CurrentSlide, eventContainer, e))
            {
                // Only the first pen picks the host and container; later pens join the running
                // gesture.
                if (!isManipulationLaunched)
                {
                    //尝试进入初始变换
                    host = sender;

                    var adapter = getHost(sender);
                    if (adapter == null) return;

                    // A host that cannot manipulate turns the processor off, and the contact is
                    // not tracked.
                    if (!adapter.CanManipulate)
                    {
                        manipulationProcessor.SupportedManipulations = Manipulations2D.None;
                        return;
                    }
                    //如果适配器一开始就能变换，尝试设置真正允许的变换方式
                    eventContainer = adapter.EventContainer ?? CurrentSlide;
                    manipulationProcessor.SupportedManipulations = Manipulations2D.All;
                    isManipulationLaunched = true;
                    stylusPoint = e.GetStylusPoints(eventContainer).FirstOrDefault();
                }

                stylusPoints.Add(e.StylusDevice.Id, (stylusPoint.X, stylusPoint.Y));

                //尝试进行变换
                manipulationProcessor.ProcessManipulators(timestamp, stylusPoints.Select(x=> new Manipulator2D(x.Key, (float)x.Value.Item1, (float)x.Value.Item2)));
                // Remembered so later move, down and up events are compared against it.
                manipulation2DTime = timestamp;
            }
        }

        #endregion
    }

    /// <summary>
    /// 触摸移动。
    /// </summary>
    /// <param name="sender">发送者。</param>
    /// <param name="e">事件参数。</param>
    public void OnStylusMove(object sender, StylusEventArgs e)
    {
        // Moves from pens this handler never tracked are ignored.
        if (!stylusPoints.ContainsKey(e.StylusDevice.Id))
        {
            return;
        }

        var timestamp = e.Timestamp;
        // Unlike down and up, stale move events are dropped rather than nudged forward.
        if (timestamp <= manipulation2DTime)
        {
            return;
        }

        StylusPoint stylusPoint = e.GetStylusPoints(eventContainer).FirstOrDefault();

        {
            // Only this pen's position changes, and the processor gets the whole set.
            stylusPoints[e.StylusDevice.Id] = (stylusPoint.X, stylusPoint.Y);
            manipulationProcessor.ProcessManipulators(timestamp, stylusPoints.Select(x => new Manipulator2D(x.Key, (float)x.Value.Item1, (float)x.Value.Item2)));
            manipulation2DTime = timestamp;
        }
    }
    
    /// <summary>
    /// 抬起笔。
    /// </summary>
    /// <param name="sender">发送者。</param>
    /// <param name="e">事件参数。</param>
    public void OnStylusUp(object sender, StylusEventArgs e)
    {
        // Lifts from untracked pens are ignored.
        if (!stylusPoints.ContainsKey(e.StylusDevice.Id))
        {
            return;
        }

        var timestamp = e.Timestamp;
        if (timestamp <= manipulation2DTime)
        {
            timestamp = manipulation2DTime + 1;
        }

        StylusPoint stylusPoint = e.GetStylusPoints(eventContainer).FirstOrDefault();
        // The lifting pen is still part of this last update and is removed only afterwards.
        manipulationProcessor.ProcessManipulators(timestamp,stylusPoints.Select(x => new Manipulator2D(x.Key, (float)x.Value.Item1, (float)x.Value.Item2)));
        stylusPoints.Remove(e.StylusDevice.Id);

        // The last pen lifting completes the processor, which raises Completed, and then resets
        // launch state for the next gesture.
        if (stylusPoints.Count == 0)
        {
            manipulationProcessor.CompleteManipulation(timestamp);
            isManipulationLaunched = false;
            manipulation2DTime = 0;
            eventContainer = null;
        }
        else
        {
            manipulation2DTime = timestamp;
        }
    }

    /// <summary>
    /// 离开变换控制区。
    /// </summary>
    public void OnStylusLeave(object sender, StylusEventArgs e)
    {
        // Leaving the area counts as lifting the pen.
        OnStylusUp(sender, e);
    }

    private void ManipulationProcessor2D_Started(object sender,
        Manipulation2DStartedEventArgs e)
    {
        // If the adapter cannot manipulate, mouse promotion is suspended and the adapter is not
        // tracked, so deltas for it return early.
        var host = getHost(this.host);
        if (!host.CanManipulate)
        {
            PaintInputManager.SuspendMousePromotion = true;
            return;
        }

        // Registers the adapter with one contact and a snapshot of its permitted transforms taken
        // at start.
        transformingElements[host] = new TransformingAdapterData()
        {
            TouchingCount = 1,
            Permitted = host.PermittedTransform
        };

        // Other page elements stop responding to input for the rest of the gesture.
        SetElementCannotRespond();
    }

    private void ManipulationProcessor2D_Delta(object sender, Manipulation2DDeltaEventArgs e)
    {
        var host = getHost(this.host);
        if (host == null)
        {
            return;
        }

        if (!transformingElements.TryGetValue(host, out var data))
        {
            return;
        }

        if (data == null)
        {
            if (DebuggingProperties.IsDebug) throw new ArgumentException("data 是空，仅调试下抛出，请找小王");
            return;
        }

        // Guards against re-entry: a delta raised while this one is still notifying is dropped,
        // and the finally block clears the flag.
        if (data.IsTranforming)
        {
            return;
        }

        data.IsTranforming = true;

        try
        {
            var permitted = data.Permitted;
            // TouchingCount ends up holding the number of pens currently tracked.
            var timestamp = stylusPoints.Count;
            data.TouchingCount = timestamp;
            // Each kind of transform is enabled by either of its two permission flags.
            var enableMovingShape = permitted.HasFlag(PermittedTransforms.Translate) ||
                                    permitted.HasFlag(PermittedTransforms.TranslateTransform);
            var enableRotation = permitted.HasFlag(PermittedTransforms.Rotate) ||
                                 permitted.HasFlag(PermittedTransforms.RotateTransform);
            var enableScale = permitted.HasFlag(PermittedTransforms.CornerScale) ||
                              permitted.HasFlag(PermittedTransforms.ScaleTransform);
            //获取页面，以共享宽高比缩放
            var scale = GetCurrentScale();
            // Radians become degrees, so π/2 becomes 90.
            var angle = e.Cumulative.Rotation * 180 / Math.PI;
            var translation = new Vector(e.Cumulative.TranslationX, e.Cumulative.TranslationY);
            var expansion = new Vector(e.Cumulative.ExpansionX, e.Cumulative.ExpansionY);
            var origin = new Point(e.OriginX, e.OriginY);

            // Each flag latches: once set it stays true for this adapter's gesture.
            if (!data.HasRotated)
            {
                // Rotation counts as happening once the cumulative angle passes the threshold;
                // elements that were rotated earlier are snapped on completion instead.
                data.HasRotated = SelectionRotateTransformer.IsRotationBigEnough(angle,
                                      host.Targets.FirstOrDefault()?.GetSettings<ThresholdBoardSettings>()
                                          .ManipulationRotateThreshold ?? 1);
            }

            if (!data.HasScaled)
            {
                // Cumulative expansion is scaled to screen units first. Expansion (3,4) has length
                // 5, and at a content scale of 2 that gives 10, which is compared with the
                // threshold, or 1 when there are no targets.
                data.HasScaled = expansion.Length * scale > (host.Targets.FirstOrDefault()?.
                    GetSettings<ThresholdBoardSettings>().ManipulationScaleThreshold ?? 1);
            }

            if (!data.HasTranslated)
            {
                data.HasTranslated = translation.Length * scale > (host.Targets.FirstOrDefault()?.
                    GetSettings<ThresholdBoardSettings>().ManipulationTranslateThreshold ?? 1);
            }

            // Until some threshold is passed nothing starts, so small jitter neither opens a
            // transaction nor clones.
            if (!data.HasTranslated && !data.HasScaled && !data.HasRotated)
            {
                return;
            }

            // The first qualifying delta starts recording before cloning, so the duplication lands
            // in the new transaction.
            if (!adaptersCompleted.Contains(host))
            {
                PrepairForStarted(host);
            }

            if (!adaptersManipulationQueue.Contains(host))
            {
                PrepairForClone(host);
            }

            //首先判断手势的运动是否支持特定的变换
            var threshold = 6;
            if (manipulateMode == TransformMode.None)
            {
                // Translated with no scale and an angle under 0.0001 gives Translate; scaled with
                // an angle under 6 gives Scale; any angle over 6 gives Rotate. Anything else stays
                // None and is checked again on the next delta.
                manipulateMode = data.HasTranslated && !data.HasScaled && Math.Abs(angle) < 0.0001
                    ? TransformMode.Translate
                    : data.HasScaled && Math.Abs(angle) < threshold
                        ? TransformMode.Scale
                        : Math.Abs(angle) > threshold
                            ? TransformMode.Rotate
                            : TransformMode.None;
            }

            // The mode limits which components pass through. Rotate and Scale force movement on,
            // but the next line still requires HasTranslated.
            switch (manipulateMode)
            {
                case TransformMode.Translate:
                    enableRotation = false;
                    enableScale = false;
                    enableMovingShape = enableMovingShape;
                    break;
                case TransformMode.Rotate:
                    enableRotation = enableRotation;
                    enableScale = false;
                    enableMovingShape = true;
                    break;
                case TransformMode.Scale:
                    enableRotation = false;
                    enableScale = enableScale;
                    enableMovingShape = true;
                    break;
                case TransformMode.None:
                default:
                    return;
            }

            // Movement applies only once translation has passed its threshold.
            enableMovingShape = enableMovingShape && data.HasTranslated;

            //构建表示平移，旋转已经缩放的矩阵数据
            var delta = new ManipulationDelta(
                enableMovingShape
                    ? new Vector(e.Delta.TranslationX, e.Delta.TranslationY)
                    : new Vector(),
                enableRotation
                    ? e.Delta.Rotation * 180 / Math.PI
                    : 0,
                enableScale ? new Vector(e.Delta.ScaleX, e.Delta.ScaleY) : new Vector(1, 1),
                enableScale ? new Vector(e.Delta.ExpansionX, e.Delta.ExpansionY) : new Vector()
            );

            //对每个元素应用变换
            host.Apply((bounds, rotation) =>
            {
                // Thresholds use cumulative values, but the applied delta is this event's
                // increment, applied around the gesture origin.
                Transformer.Transform(ref bounds, ref rotation, delta, origin);
                return new Tuple<Rect, double>(bounds, rotation);
            }, permitted => new Tuple<ManipulationDelta, Point>(delta, origin));

            // Delta arguments cover every adapter in the builder.
            var elements = adaptersInBuilder.SelectMany(x => x.Targets).ToArray();

            //为adapters提供通知
            var args = new ManipulatingRoutedEventArgs(getSlide(), elements)
            {
                TransformMatrix = Transformer.GetTransformMatrix(delta, origin),
                IsAbsoluteMatrix = true
            };
            args.IsAbsoluteMatrix = false;
            // Only this host's advanced sensitive targets receive the delta directly; the page
            // receives it as a routed event.
            args.CurrentBehavior = args.PrimaryBehavior;
            host.Targets.OfType<IAdvancedTransformSensitive>().ToArray()
                .ForEach(t => t.TransformDelta(args));

            args.Slide.RaiseEvent(args);
        }
        finally
        {
            // Cleared in finally, so an early return or an exception does not block later deltas.
            data.IsTranforming = false;
        }
    }

    private void ManipulationProcessor2D_Completed(object sender,
        Manipulation2DCompletedEventArgs e)
    {
        // Completes through the public path with the stored sender; the event args are null
        // because none exist here.
        OnManipulationCompleted(host, null);
    }

    /// <summary>
    /// Per-adapter gesture state: latched threshold flags, the permitted transforms, the contact
    /// count and the re-entry guard.
    /// </summary>
    internal class TransformingAdapterData
    {
        internal bool HasRotated;
        internal bool HasScaled;
        internal bool HasTranslated;
        internal PermittedTransforms Permitted;
        internal int TouchingCount;
        internal bool IsTranforming;
    }
}
