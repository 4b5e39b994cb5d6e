/*
 * Turns touch manipulation events on page elements into element transforms that can be undone. A
 * gesture goes through Starting, where the container and modes are chosen, and Started, where
 * per-adapter threshold state is created and input is blocked on every page element. It then goes
 * through Delta and ends in Completed or Canceled. Delta does real work only after the cumulative
 * translation, scale or rotation passes a threshold: the first adapter to get there opens an undo
 * transaction and a TransformElementsOperation builder, and a cloneable adapter has its targets
 * duplicated into the page. When the last tracked adapter ends, the operation is recorded and
 * committed and CleanState resets everything; a cancel instead restores the recorded elements,
 * rolls back and removes the clones. The transaction, the clone list and the list of cloning
 * adapters are static, so every handler instance shares them.
 */
using Sytazo.ComponentModel;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Documents;
using Sytazo.Linq;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;
using Sytazo.Paint.Framework.Elements;
using Sytazo.Paint.Framework.Level;
using Sytazo.Paint.Framework.Operations;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Features.Actions;
using Sytazo.Paint.Features.Elements;
using Sytazo.Paint.Features.Transformation;
using Sytazo.Windows.Input;
using Sytazo.Windows.Mathematics;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Sytazo.Paint.Features.Transformation.Manipulation
{
    /// <summary>
    ///     处理页面元素的触摸手势变换
    /// </summary>
    public class ElementManipulationHandler
    {
        /// <summary>
        /// Clones added to the page during the current gesture; UndoDuplication removes them on
        /// cancel. The list is static, so all handler instances share it.
        /// </summary>
        private static readonly List<Element> _copiedElements = new List<Element>();

        /// <summary>
        /// Elements that were cloned in this gesture; UndoDuplication uses this list only to check
        /// that a duplication happened.
        /// </summary>
        private readonly List<Element> _copiedOriginElements = new List<Element>();

        /// <summary>
        /// Each pair is (original, clone), kept so that a cancel can hand animations back to the
        /// original and re-enable its cloning.
        /// </summary>
        private readonly List<ValueTuple<Element, Element>> _elementPairs = new List<ValueTuple<Element, Element>>();

        /// <summary>
        /// Adapters for which PrepairForStarted has run and whose completion has not yet been
        /// handled; NotifyCompleted and the completed events go only to these.
        /// </summary>
        private readonly List<IElementManipulationAdapter>
            _isManipulatingAdapters = new List<IElementManipulationAdapter>();

        /// <summary>
        /// Adapters whose targets have been registered with the record builder; the list is kept
        /// until CleanState so that every event of the gesture reports all started targets.
        /// </summary>
        private readonly List<IElementManipulationAdapter> _isStartingCompleteAdapters
            = new ();

        /// <summary>
        /// Adapters that have already been cloned in this gesture, which makes PrepairForClone run
        /// at most once per adapter; the commit is held back while any remain. The list is static
        /// and shared.
        /// </summary>
        private static readonly List<IElementManipulationAdapter> _isManipulatingSlides =
            new List<IElementManipulationAdapter>();

        /// <summary>
        /// Per-adapter threshold and guard state, from Started until that adapter's Completed;
        /// CompleteOperation finishes the gesture only when this dictionary is empty.
        /// </summary>
        private readonly
            Dictionary<IElementManipulationAdapter, TransformingAdapterData>
            _manipulatingAdapterDatas =
                new Dictionary<IElementManipulationAdapter, TransformingAdapterData>();

        /// <summary>
        /// Clones that are selected on the page when the gesture completes, filled only when the
        /// cloned adapter was selected.
        /// </summary>
        private readonly List<Element> _originalSelectedElements = new List<Element>();

        /// <summary>
        /// Maps an event sender to its adapter; a null result makes every handler ignore the event.
        /// </summary>
        private readonly Func<object, IElementManipulationAdapter> _hostGetter;

        private readonly Func<Slide> _getSelection;
        /// <summary>
        /// Last non-null page, used when the page getter returns null.
        /// </summary>
        private Slide lastSelection;

        /// <summary>
        /// Undo transaction for the whole gesture. It is static, so handler instances share it;
        /// Cancel rolls it back, CompleteOperation commits it, and CleanState disposes it and sets
        /// it to null.
        /// </summary>
        [CanBeNull] private static IUndoRedoTransaction _transaction;

        /// <summary>
        /// Records the transform of the registered targets; a null value means no adapter has
        /// started in this gesture.
        /// </summary>
        private TransformElementsOperation.Builder _transactionRecordBuilder;

        private bool _wasSelected;

        /// <summary>
        /// Chosen at most once per gesture in Delta and reset to None by Completed and Canceled, so
        /// that later deltas keep the first classification.
        /// </summary>
        private TransformMode _actualMode = TransformMode.None;
        
        /// <summary>
        /// May be null; animation transfer in cloning and restoring happens only when a provider
        /// exists.
        /// </summary>
        private readonly IElementAnimationProvider _animationProvider = InterfaceCreator.GetInterfaceInstance<IElementAnimationProvider>();

        /// <summary>
        ///     实例化元素手势处理
        /// </summary>
        public ElementManipulationHandler(Func<Slide> getSlide, Func<object, IElementManipulationAdapter> getHost)
        {
            // The page is read once here so that lastSelection has a fallback before the first
            // CurrentSlide access.
            _getSelection = getSlide;
            lastSelection = _getSelection();
            _hostGetter = getHost;
        }

        /// <summary>
        /// 获取当前页面
        /// 当前_getSlide 提供的页面，若为null，则为使用上一次的非null页面 
        /// </summary>
        private Slide CurrentSlide => _getSelection() is { } current ? (lastSelection = current) : lastSelection;

        /// <summary>
        /// 根据当前页面获取缩放
        /// </summary>
        /// <exception cref="InvalidOperationException"></exception>
        private double GetCurrentScale()
        {
            // A direct cast, so a parent that is not a Board throws InvalidCastException, while a
            // null parent reaches the explicit check below.
            var board = (Board) CurrentSlide.Parent;
            if (board is null)
            {
                throw new InvalidOperationException("[ElementManipulationHandler][GetCurrentScale] 当前的 Slide 不在 Board 上");
            }
            // The board's content scale turns manipulation lengths into the units the thresholds
            // use; for example, a movement of length 5 at a scale of 0.5 counts as 2.5.
            return board.ContentScale;
        }

        /// <summary>
        /// 开始手势可开始的状态：确定容器、开始相应层级的变化
        /// </summary>
        public void OnManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            // Without an adapter the event arguments are left unchanged.
            var host = _hostGetter(sender);
            if (host is null)
            {
                return;
            }

            if (!host.CanManipulate)
            {
                // ManipulationModes.None stops the system from producing manipulation events for
                // this gesture.
                e.Mode = ManipulationModes.None;
                return;
            }
            
            // The container sets the coordinate space of ManipulationOrigin and of the deltas; the
            // adapter's own container wins over the page.
            e.ManipulationContainer = host.EventContainer ?? CurrentSlide;

            e.Mode = ManipulationModes.Scale | ManipulationModes.Rotate | ManipulationModes.Translate |
                     ManipulationModes.TranslateX | ManipulationModes.TranslateY;
        }

        /*
         * 手势的核心调用顺序：
         * 1. ManipulationStarted：开始手势，但是还没添加撤销记录和触发元素开始变化的事件；
         * 2. ManipulationCanceled：没有达成任何阈值，判定为没有进行手势，清除开始时的准备工作；
         * 3. ManipulationDelta：每到达一个阈值开始真正开始手势（只会调用到第一次到达阈值之后），触发事件，并且根据阈值应用手势；
         * 4. ManipulationCompleted：最后碰过要操作的元素的一指抬起结束手势。
         */
        
        /// <summary>
        /// 开始手势可以真开始的状态：执行一些 Touching 中已经改变 IsTranforming
        /// </summary>
        public  void OnManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            Trace("OnManipulationStarted");
            var host = _hostGetter(sender);
            if (host is null)
            {
                return;
            }

            if (host.CanManipulate is false)
            {
                // 这个变量是 Slide 用来阻止默认的自己组合过程的变量，在元素支持 Manipulation 的情况下便不需要了
                PaintInputManager.SuspendMousePromotion = true;
                return;
            }

            // Creating this entry is what lets Delta handle the adapter; a second Started for the
            // same adapter replaces the entry and resets its thresholds. No undo work happens yet,
            // because that waits for the first delta that passes a threshold.
            _manipulatingAdapterDatas[host] = new TransformingAdapterData
            {
                TouchingCount = 1,
                Permitted = host.PermittedTransform
            };

            // Input is turned off for every element of the page until CleanState clears it again.
            SetElementCannotRespond();
        }

        /// <summary>
        /// 提前对元素数据做准备
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        private void PrepairForStarted(IElementManipulationAdapter host)
        {
            // In debug builds a null adapter throws; otherwise the call does nothing.
            if (host is null)
            {
                if (DebuggingProperties.IsDebug)
                {
                    throw new ArgumentNullException(nameof(host));
                }

                return;
            }

            var autoCreateTransaction = false;
            // Only the first adapter of a gesture opens the transaction, and it stays null when
            // the page has no undo provider.
            if (_transaction is null)
            {
                if (Board.GetUndoRedoProvider(CurrentSlide) is { } tm)
                {
                    _transaction = tm.BeginTransaction();
                }
            }
            // The adapter that creates the builder marks the start of the gesture; the flag
            // decides below whether a start event or an appended event is raised.
            if (_transactionRecordBuilder is null)
            {
                autoCreateTransaction = true;
                _transactionRecordBuilder = new TransformElementsOperation.Builder(CurrentSlide);
            }
            // Each adapter's targets are registered only once, which matters when the same adapter
            // starts again within the gesture.
            if (!_isStartingCompleteAdapters.Contains(host))
            {
                _transactionRecordBuilder.AppendRecordingSource(
                    host.Targets);
                
                _isStartingCompleteAdapters.Add(host);
            }
            _isManipulatingAdapters.Add(host);
            if (autoCreateTransaction)
            {
                Transformer.GetTransformer(CurrentSlide).IsTransforming = true;
            }
            
            // The event carries the targets of every adapter started so far, not only this
            // adapter's targets.
            var elementsAppendTransforming = _isStartingCompleteAdapters
                .SelectMany(x => x.Targets)
                .ToArray();
            var ev = new ManipulateStartRoutedEventArgs(_getSelection(), elementsAppendTransforming);
            host.NotifyStarted(ev);
            foreach (var element in host.Targets.OfType<ITransformSensitive>().ToArray())
            {
                element.TransformStarted(ev);
            }
            
            // The first adapter raises the event as built, while each later adapter raises it as
            // TransformAppendedEvent so that listeners can tell it joined a gesture already in
            // progress.
            if (!autoCreateTransaction)
            {
                ev.RoutedEvent = Transformer.TransformAppendedEvent;
            }

            if (ev.Slide is { } s)
            {
                s.RaiseEvent(ev);
            }
            else
            {
                // In debug builds a missing page throws; otherwise the event is simply not raised.
                if (DebuggingProperties.IsDebug)
                {
                    throw new ArgumentException("变换过程发现找不到页面，请将张三拉过去");
                }
            }
        }

        /// <summary>
        /// 提前准备克隆元素
        /// </summary>
        private void PrepairForClone(IElementManipulationAdapter host)
        {
            var elementPairs = new List<ValueTuple<Element, Element>>();
            // Adapters that can't clone skip duplication entirely and are not added to
            // _isManipulatingSlides.
            if (host.CanClone)
            {
                // Clones are made in level order; each clone takes over the original's animations,
                // and cloning is enabled on the clone and disabled on the original.
                var copies = LevelManager
                    .GetLevelSortedElements(CurrentSlide, host.Targets)
                    .Select(e =>
                    {
                        var copied = e.GetCounterpartWithoutOffset(true);
                        // Pairs already made are restored before the throw, so the originals get
                        // their animations and cloning back.
                        if (copied is null)
                        {
                            elementPairs.ForEach(GiveBackToOriginal);
                            throw new InvalidOperationException(
                                $"处理克隆时，发现元素{e.GetType()}:{e}不可克隆，或者没有相应saveinfo");
                        }

                        if (_animationProvider is not null)
                        {
                            var animations = _animationProvider.GetAnimations(e);
                            foreach (var animation in animations)
                            {
                                animation.Owner = copied;
                            }

                            _animationProvider.AddAnimations(copied, animations);
                            _animationProvider.GetAnimations(e).Clear();
                        }
                        copied.SetCanClone(true);
                        e.SetCanClone(false);
                        
                        elementPairs.Add(new ValueTuple<Element, Element>(e, copied));

                        return copied;
                    })
                    .ToList();

                var originals = host.Targets.ToList();
                // The clones are added to the page and then take over the originals' levels, with
                // each pair exchanged from the last to the first; the combined result lets the
                // duplication operation restore the levels.
                CurrentSlide.Add(copies);
                
                LevelMoveResultCollection levelExchangeResult = null;
                for (var index = elementPairs.Count - 1; index >= 0; index--)
                {
                    var (original, clone) = elementPairs[index];
                    levelExchangeResult = LevelMoveResultCollection.Combine(levelExchangeResult, CurrentSlide.LevelStorage.ExchangeLevel(original, clone));
                }

                // Without a transaction, which PrepairForStarted opens when the page has an undo
                // provider, nothing is recorded.
                _transaction?.Insert(
                    new ElementsDuplicationOperation(CurrentSlide, originals, copies, elementPairs, levelExchangeResult));

                // This state lets a cancel call UndoDuplication and lets completion select the
                // clones.
                _copiedOriginElements.AddRange(originals);
                _copiedElements.AddRange(copies);
                _elementPairs.AddRange(elementPairs);

                _wasSelected = host.IsSelected;

                if (_wasSelected)
                {
                    _originalSelectedElements.AddRange(copies);
                }

                // Marks this adapter as cloned; the commit in CompleteOperation waits until every
                // cloned adapter has completed.
                _isManipulatingSlides.Add(host);
            }
        }

        /// <summary>
        /// 将 latest manipulation 应用到元素上。
        /// </summary>
        public void OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            var host = _hostGetter(sender);
            if (host is null)
            {
                return;
            }

            // No entry means Started was never seen for this adapter, or it has already completed.
            if (!_manipulatingAdapterDatas.TryGetValue(host, out var data))
            {
                return;
            }

            if (data is null)
            {
                if (DebuggingProperties.IsDebug)
                {
                    throw new ArgumentException("data 是空，仅调试下抛出，请找张三");
                }

                return;
            }

            // Guards against re-entry: a delta that arrives while this adapter's delta is still
            // being applied, for example from a raised event, is dropped.
            if (data.IsTranforming)
            {
                return;
            }

            data.IsTranforming = true;
            try
            {
                var permitted = data.Permitted;

                var touchingCount = e.Manipulators.Count();
                data.TouchingCount = touchingCount;

                
                var canScale = permitted.HasFlag(PermittedTransforms.CornerScale) ||
                               permitted.HasFlag(PermittedTransforms.ScaleTransform);
                var canRotate = permitted.HasFlag(PermittedTransforms.Rotate) ||
                                permitted.HasFlag(PermittedTransforms.RotateTransform);
                var canTranslate = permitted.HasFlag(PermittedTransforms.Translate) ||
                                   permitted.HasFlag(PermittedTransforms.TranslateTransform);
                
                /*
                 * 当前页面可能会与绘制的初始页面不同
                 */
                
                var scaleRatio = GetCurrentScale();
                // Thresholds come from the first target's settings; with no targets or no
                // settings, each threshold falls back to 1.
                var settings = host.Targets.FirstOrDefault()?.GetSettings<ThresholdBoardSettings>();

                /*
                 * 根据阈值判断当前的真实操作，比如最开始移动了 1.1，又转动了 0.9，可能达到了转动阈值，
                 * 但是它仍然应该只视为移动（或者说，转动+移动中的一次的）
                 */
                if (!data.HasRotated)
                {
                    // Rotation counts as started once the cumulative angle passes the threshold;
                    // elements that were rotated earlier are snapped on completion instead.
                    data.HasRotated = 
                        SelectionRotateTransformer.IsRotationBigEnough(e.CumulativeManipulation.Rotation,
                            settings?.ManipulationRotateThreshold??1);
                }

                // Like the other Has flags, once this is true it stays true. For example, an
                // expansion of length 3 at a scale of 0.5 gives 1.5, which passes the default
                // threshold of 1.
                if (!data.HasScaled)
                {
                    data.HasScaled = e.CumulativeManipulation.Expansion.Length * scaleRatio >
                                     (settings?.ManipulationScaleThreshold??1);
                }

                if (!data.HasTranslated)
                {
                    data.HasTranslated = 
                        e.CumulativeManipulation.Translation.Length * scaleRatio > 
                        (settings?.ManipulationTranslateThreshold??1);
                }

                // Nothing is applied, and no transaction or clone is made, until at least one
                // threshold has been passed.
                if (!data.HasTranslated && !data.HasScaled && !data.HasRotated)
                {
                    return;
                }

                // PrepairForStarted runs before PrepairForClone so that the transaction and
                // builder already exist when the duplication is recorded.
                if (!_isManipulatingAdapters.Contains(host))
                {
                    PrepairForStarted(host);
                }
                
                if (! _isManipulatingSlides.Contains(host))
                {
                    PrepairForClone(host);
                }

                //确定最新的当前状态，该状态只增长，不会变小。
                if (_actualMode == TransformMode.None)
                {
                    // Worked examples: a translation past the threshold with no scale and a
                    // rotation under 0.0001 gives Translate; a scale past the threshold with a
                    // rotation of 3 gives Scale; a rotation of 10 gives Rotate, even after
                    // scaling.
                    if (data.HasTranslated && !data.HasScaled && Math.Abs(e.CumulativeManipulation.Rotation) < 0.0001)
                    {
                        _actualMode = TransformMode.Translate;
                    }
                    else if (data.HasScaled && Math.Abs(e.CumulativeManipulation.Rotation) < 6)
                    {
                        _actualMode = TransformMode.Scale;
                    }
                    else if (Math.Abs(e.CumulativeManipulation.Rotation) > 6)
                    {
                        _actualMode = TransformMode.Rotate;
                    }
                    else
                    {
                        // A None mode makes this delta return in the switch below and lets a later
                        // delta classify the gesture again.
                        _actualMode = TransformMode.None;
                    }
                }

                switch (_actualMode)
                {
                    // In Translate mode only movement can apply; in Rotate and Scale mode movement
                    // is allowed together with that single change.
                    case TransformMode.Translate:
                    {
                        canScale = false;
                        canRotate = false;
                        canTranslate = canTranslate;
                    }
                        break;
                    case TransformMode.Rotate:
                    {
                        canScale = false;
                        canRotate = canRotate;
                        canTranslate = true;
                    }
                        break;
                    case TransformMode.Scale:
                    {
                        canScale = canScale;
                        canRotate = false;
                        canTranslate = true;
                    }
                        break;
                    case TransformMode.None:
                    default:
                        return;
                }
                
                // Movement is applied only after the translation threshold itself has been passed,
                // even in Rotate or Scale mode.
                canTranslate = canTranslate && data.HasTranslated;

                // Each disallowed part becomes its identity value (zero translation, zero
                // rotation, unit scale, zero expansion), so it has no effect.
                var delta = new ManipulationDelta(
                    canTranslate ? e.DeltaManipulation.Translation : new Vector(0, 0),
                    canRotate ? e.DeltaManipulation.Rotation : 0,
                    canScale ? e.DeltaManipulation.Scale : new Vector(1, 1),
                    canScale ? e.DeltaManipulation.Expansion : new Vector(0, 0));
                ApplyManipulation(e, host, delta);
            }
            finally
            {
                data.IsTranforming = false;
            }
        }

        /// <summary>
        /// 确定将手势变化应用到元素上
        /// </summary>
        private void ApplyManipulation(ManipulationDeltaEventArgs e, IElementManipulationAdapter host,
            ManipulationDelta delta)
        {
            //改变选择页面前需要拿到当前页面
            var s = _getSelection.Invoke();
            // In debug builds a missing page throws; otherwise nothing is applied.
            if (s is null)
            {
                if (DebuggingProperties.IsDebug)
                {
                    throw new InvalidOperationException("当前漫游不在页面上，仅调试下抛出，可以忽略");
                }
                return;
            };
            
            // The first callback transforms the adapter's bounds and rotation by the filtered
            // delta around the manipulation origin; the second callback hands over the same delta
            // and origin and ignores its argument.
            host.Apply((bounds, rotation) =>
                {
                    Transformer.Transform(ref bounds, ref rotation, delta, e.ManipulationOrigin);
                    return new Tuple<Rect, double>(bounds, rotation);
                },
                permitted => new Tuple<ManipulationDelta, Point>(delta,
                    e.ManipulationOrigin));
            // The event lists the targets of all adapters started in this gesture, and its matrix
            // is built from the filtered delta and origin.
            var startMoveElements = _isStartingCompleteAdapters.SelectMany(x => x.Targets).ToArray();
            var evt = new ManipulatingRoutedEventArgs(s,startMoveElements)
            {
                TransformMatrix = Transformer.GetTransformMatrix(delta, e.ManipulationOrigin),
                IsAbsoluteMatrix = true //需要解析绝对转换
            };
            
            evt.IsAbsoluteMatrix = false; //仅发送一个正常的 transformDelta
            evt.CurrentBehavior = evt.PrimaryBehavior;
            // Advanced targets get the delta before the page-level event is raised.
            foreach (var elementArray in host.Targets.OfType<IAdvancedTransformSensitive>().ToList())
            {
                //调用变换事件
                elementArray.TransformDelta(evt);
            }
            evt.Slide.RaiseEvent(evt);
        }

        /// <summary>
        /// 取消手势（只是没变换）
        /// </summary>
        public void OnManipulationCanceled()
        {
            // Resetting the mode first lets the next gesture classify itself again.
            _actualMode = TransformMode.None;
            // The builder puts the registered targets back into their recorded state.
            _transactionRecordBuilder?.CancelAndRestore();

            var elements = _isStartingCompleteAdapters
                .SelectMany(x => x.Targets)
                .ToArray();
            var ev = new ManipulateEndRoutedEventArgs(_getSelection(), elements);
            try
            {
                // Completion notices go out only when a gesture really began; a gesture that never
                // passed a threshold has no started adapters to notify.
                if (Transformer.GetTransformer(CurrentSlide).IsTransforming)
                {
                    _isManipulatingAdapters.ForEach(x =>
                    {
                        if (x != null) x.NotifyCompleted();
                    });
                    foreach (var element in _manipulatingAdapterDatas.Keys.SelectMany(x => x.Targets).OfType<ITransformSensitive>().ToArray())
                    {
                        element.TransformCompleted(ev);
                    }
                    if ((ev.Slide ?? CurrentSlide) is { } s)
                    {
                        s.RaiseEvent(ev);
                    }
                }
                
                // The rollback is followed by removing the clones from the page and giving the
                // originals their animations and cloning back.
                if (_transaction is { })
                {
                    _transaction.Rollback();
                    UndoDuplication();
                }
            }
            finally
            {
                // Runs even when a notice or rollback throws, so that input response and all
                // gesture state are always reset.
                CleanState();
            }
        }

        /// <summary>
        /// 清除变换的状态
        /// </summary>
        private void CleanState()
        {
            // Device capture is released on every started adapter that is a UIElement.
            _isStartingCompleteAdapters.OfType<UIElement>().ForEach(element =>
            {
                DeviceInput.ReleaseDeviceCapture(element);
            });
            Transformer.GetTransformer(CurrentSlide).IsTransforming = false;
            PaintInputManager.SuspendMousePromotion = false;
            _manipulatingAdapterDatas.Clear();
            _isManipulatingAdapters.Clear();
            _isStartingCompleteAdapters.Clear();
            _transactionRecordBuilder = null;
            _isManipulatingSlides.Clear();
            _copiedElements.Clear();
            _originalSelectedElements.Clear();
            _copiedOriginElements.Clear();
            _wasSelected = false;
            _elementPairs.Clear();

            // The selection boxes are refreshed after the lists are cleared so that they show the
            // final element state.
            CurrentSlide.RefreshSelectionBoxes();
            _transaction?.Dispose();
            _transaction = null;
            CleanElementCannotRespond();
        }



        /// <summary>
        /// 结束手势
        /// </summary>
        public void OnManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            Trace("OnManipulationCompleted");
            // The mode is reset before any early return, so a completed adapter never carries its
            // mode into the next gesture.
            _actualMode = TransformMode.None;
            var host = _hostGetter(sender);
            if (host is null)
            {
                return;
            }

            if (!_manipulatingAdapterDatas.TryGetValue(host, out var data))
            {
                var leftCount = _manipulatingAdapterDatas.Count;
                // An unknown adapter while others are still tracked means the gesture's state does
                // not match, which is treated as an error.
                if (leftCount > 0)
                {
                    throw new KeyNotFoundException($"结束手势变换时，未找到变换中的元素。这意味着结束手势的操作无法正常完成。剩余个数：{leftCount}。");
                }

                if (leftCount is 0)
                {
                    // 已经没有触摸点但从没有 Started 过的操作，则根本没有开始，自然也无需完成。
                    // 例如，两个手指先后拖动一个元素（两个手指拖动其他无关元素的例子除外）。
                    // 第二个手指抬起时，就进入这种情况。
                    return;
                }
            }

            // Angle snapping happens here, before the data entry is removed and before the
            // completed events are raised.
            NotifyCompleted(host, data);
            // Removing the entry before CompleteOperation makes that call finish the gesture only
            // when this was the last tracked adapter.
            _manipulatingAdapterDatas.Remove(host);
            if (_isManipulatingSlides.Contains(host))
            {
                _isManipulatingSlides.Remove(host);
            }
            RaiseManipulationCompleted(host);
            CompleteOperation();
        }

        private void NotifyCompleted(IElementManipulationAdapter host, TransformingAdapterData data)
        {
            // IsTransforming is false when the gesture was canceled, or when no adapter ever
            // passed a threshold.
            if (!Transformer.GetTransformer(CurrentSlide).IsTransforming)
            {
                // 手势已被取消过
                return;
            }

            // 此时变换还未真正应用 Manipulate 部分
            // Elements that were already off a multiple of 90 degrees (within 1 degree) also snap.
            if (data is not null && (data.HasRotated || !Nearly.Equals(Math.IEEERemainder(host.Rotation, 90), 0, 1))) //目标元素不是在当前最近角度附近
            {
                // The nearest aligned angle is used only when it lies within the align threshold
                // of the first target; with no targets that threshold is 0. For example, a
                // rotation of 92 leaves a remainder of 2, which is not within 1 of 0, so alignment
                // is attempted even without HasRotated.
                host.AlignAngle((originAngle, align) =>
                {
                    var (angle, delta) = SelectionRotateTransformer.FindNearestMinAngle(originAngle);
                    if (delta < (host.Targets.FirstOrDefault()?.GetSettings<ThresholdBoardSettings>().ManipulationRotateAlignThreshold ?? 0))
                    {
                        align(angle);
                    }
                });
            }

            // Only adapters that went through PrepairForStarted are told that they completed.
            if (host.CanManipulate && _isManipulatingAdapters.Contains(host))
            {
                host.NotifyCompleted();
            }
        }

        private void RaiseManipulationCompleted(IElementManipulationAdapter host)
        {
            var elements = _isStartingCompleteAdapters.SelectMany(x => x.Targets).ToArray();
            // The event lists all started targets; the builder reads its suppressed elements after
            // handlers have seen the event.
            var args = new ManipulateEndRoutedEventArgs(CurrentSlide, elements)
            {
                IsAbsoluteMatrix = false //仅发送一个正常的 transformDelta
            };
            // Removing the adapter here makes the TransformCompleted notice for its targets fire
            // only once.
            if (_isManipulatingAdapters.Contains(host))
            {
                _isManipulatingAdapters.Remove(host);
                host.Targets.OfType<ITransformSensitive>().ToArray().ForEach(t =>
                {
                    t.TransformCompleted(args);
                });
            }

            if (_transactionRecordBuilder is { })
            {
                // The page-level end event is raised once, when no tracked adapter is left.
                if (!_manipulatingAdapterDatas.Any())
                {
                    args.Slide.RaiseEvent(args);
                }
            }
            // Elements that handlers suppressed are left out of the default undo record.
            _transactionRecordBuilder?.IgnoreRecordingSource(args.ElementsThatOperationHasSuppressed);
            if (DebuggingProperties.IsDebug && _transactionRecordBuilder?.AnyElementsChanged is false)
            {
                if (_transaction is BoardUndoRedoTransaction { OperationCount: 0 })
                {
                    // 如果是这种情况，说明根本没有加入任何撤销重做操作，所以应该发生异常抛出来（如果 Debug 模式）
                    throw new InvalidOperationException("既然阻止元素加入到撤消恢复栈，但是你自己却啥撤销重做都没加入，这让 Paint 很难做。调用 ManipulateEndRoutedEventArgs 的 SuppressOperation 阻止 Paint 层加入默认的撤销重做，那就要求业务方自己加上撤销重做。仅调试下输出，请找张三");
                }
            }
        }

        private void CompleteOperation()
        {
            // Other adapters are still in the gesture, so recording and cleanup wait for the last
            // one.
            if (_manipulatingAdapterDatas.Any())
            {
                return;
            }
            if (_transaction != null)
            {
                // When no element changed, no operation is inserted.
                if (_transactionRecordBuilder is { } && _transactionRecordBuilder.AnyElementsChanged)
                {
                    // 其他情况有可能创建 Operation 为 null（那是因为没有元素发生过变换）
                    var operation = _transactionRecordBuilder.RecordTarget();
                    _transaction.Insert(operation);
                }

                // The commit waits until every cloned adapter has completed, because
                // _isManipulatingSlides is shared by all instances.
                if (!_isManipulatingSlides.Any())
                {
                    _transaction?.Commit();
                }
            }
            // When the cloned adapter was selected, the clones become the selection.
            if (_wasSelected)
            {
                CurrentSlide.Select(_originalSelectedElements);
            }

            // CleanState disposes the transaction whether or not it was committed.
            CleanState();
        }

        private void UndoDuplication()
        {
            // Both lists are filled together in PrepairForClone, so this holds only when a
            // duplication took place in the gesture.
            if (_copiedElements.Any() && _copiedOriginElements.Any())
            {
                _elementPairs.ForEach(GiveBackToOriginal);
                CurrentSlide.Remove(_copiedElements);
            }
        }

        /// <summary>
        /// Reverses the animation transfer and the disabled cloning done in PrepairForClone for one
        /// (original, clone) pair.
        /// </summary>
        private void GiveBackToOriginal(ValueTuple<Element, Element> pair)
        {
            var (original, clone) = pair;
            if (_animationProvider is not null)
            {
                var animations = _animationProvider.GetAnimations(clone);
                foreach (var animation in animations)
                {
                    animation.Owner = original;
                }

                _animationProvider.AddAnimations(original, animations);
            }
            original.SetCanClone(true);
        }

        /// <summary>
        /// 手势惯性开始的事件
        /// </summary>
        public void OnManipulationInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e)
        {
        }

        /// <summary>
        /// 手势反馈的事件
        /// </summary>
        public void OnManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
        }

        /// <summary>
        /// 设定所有元素当前不可进行输入的响应
        /// </summary>
        private void SetElementCannotRespond()
        {
            // Input can't be blocked without a page, and a null element on the page throws.
            if (CurrentSlide == null)
                throw new InvalidOperationException("不能在模式结束或没有加入Board之前调用ElementManipulationHandler.SetElementCannotRespond方法 CurrentSlide=null");
            foreach (var element in CurrentSlide.Elements)
            {
                if(element != null)
                    element.SetValue(DeviceInputSource.CanRespondProperty, false);
                else
                    throw new ArgumentException("在页面里面存在元素是空 CurrentSlide.Elements 存在一项是空");
            }
        }

        /// <summary>
        /// 清理所有元素输入的响应（恢复默认）
        /// </summary>
        private void CleanElementCannotRespond()
        {
            foreach (var element in CurrentSlide.Elements)
            {
                // Clearing the local value lets the property fall back to its default rather than
                // forcing it to true.
                element.ClearValue(DeviceInputSource.CanRespondProperty);
            }
        }

        /// <summary>
        /// Calls to Trace are compiled away unless this conditional symbol is defined.
        /// </summary>
        [Conditional("DEBUG_取消注释这句话调试元素移动")]
        private void Trace(string str)
        {
        }

        /// <summary>
        /// Threshold state for one adapter: the Has flags turn true once their threshold is passed
        /// and then stay true, IsTranforming guards against re-entry during a delta, and
        /// TouchingCount holds the number of manipulators in the latest delta.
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
}
