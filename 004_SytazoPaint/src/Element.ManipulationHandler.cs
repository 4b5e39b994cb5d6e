/*
 * Turns WPF manipulation events from one or more adapters into a single undoable transform
 * operation on the current slide. Each host gets per-gesture data at ManipulationStarted. In
 * ManipulationDelta, movement must first pass translate, scale or rotate thresholds before the
 * host joins the operation through PrepairForStarted, which lazily creates the operation builder
 * and marks the slide's transformer as transforming. Deltas are then filtered by permissions and
 * latched thresholds and applied through the host's Apply. When the last tracked gesture
 * completes, the recorded operation goes to the undo provider and the shared state is reset;
 * OnManipulationCanceled instead restores the recorded state and clears everything.
 */
using Sytazo.Diagnostics.Annotations;
using Sytazo.Documents;
using Sytazo.Linq;
using Sytazo.Mathematics;
using Sytazo.Paint.Operations;
using Sytazo.StaticResources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Sytazo.Object;
using Sytazo.Unsafes;

namespace Sytazo.Paint
{
    /// <summary>
    ///     表示对元素的变换控制事件的处理器。
    /// </summary>
    public class ElementManipulationHandler
    {
        [CanBeNull]
        private TransformElementsOperation.Builder _operationBuilder;
        /// <summary>
        /// Maps an event sender to its adapter; when it returns null, every event method below
        /// ignores the event.
        /// </summary>
        private readonly Func<object, IElementManipulationAdapter> _getHost;
        private readonly Func<Slide> _getSlide;
        private Slide CurrentSlide => _getSlide();
        /// <summary>
        /// Once any host sets this flag, it stays true for all hosts until completion or
        /// cancellation, suppressing rotation and scaling in later deltas.
        /// </summary>
        private bool _isOnlyTranslating;
        private void SetOnlyTranslating(bool onlyTranslate)
        {
            _isOnlyTranslating = onlyTranslate;
        }

        //触点对象操作适配器
        private readonly List<IElementManipulationAdapter> _transformedElements = new List<IElementManipulationAdapter>();
        /// <summary>
        /// Hosts between joining the operation and completing their own gesture; each host removes
        /// itself in OnManipulationCompleted.
        /// </summary>
        private readonly List<IElementManipulationAdapter> _transformingElements = new List<IElementManipulationAdapter>();
        /// <summary>
        /// Per-host gesture state, present from ManipulationStarted until that host completes. An
        /// empty dictionary means no gesture is still running.
        /// </summary>
        private readonly Dictionary<IElementManipulationAdapter, TransformingAdapterData> _transformingDataDictionary =
            new Dictionary<IElementManipulationAdapter, TransformingAdapterData>();
        internal class TransformingAdapterData
        {
            /// <summary>
            /// TouchingCount is overwritten with the manipulator count on every delta.
            /// </summary>
            internal int TouchingCount;
            /// <summary>
            /// Permissions are captured once at start, so later changes do not affect the running
            /// gesture.
            /// </summary>
            internal PermittedTransforms Permitted;
            /// <summary>
            /// The Has* flags latch to true once their threshold is passed and are not reset during
            /// the gesture.
            /// </summary>
            internal bool HasRotated;
            internal bool HasScaled;
            internal bool HasTranslated;
        }

        public ElementManipulationHandler(Func<Slide> getSlide, Func<object, IElementManipulationAdapter> getHost)
        {
            _getSlide = getSlide;
            _getHost = getHost;
        }

        public void OnManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            var host = _getHost(sender);
            if (host == null)
                return;
            if (!host.CanManipulate)
                e.Mode = ManipulationModes.None;
            // Without an adapter-provided container, manipulation coordinates, and thus
            // ManipulationOrigin, are relative to the current slide.
            e.ManipulationContainer = host.EventContainer ?? CurrentSlide;
            e.Mode = ManipulationModes.All;
        }

        public void OnManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {

            var host = _getHost(sender);
            if (host == null)
                return;
            // A host that cannot be manipulated cancels the gesture and suspends mouse promotion.
            // The flag is cleared again when no gesture remains or on cancellation.
            if (!host.CanManipulate)
            {
                //在手势操作期间，屏蔽掉鼠标转换的触摸事件。
                PaintInputManager.SuspendMousePromotion = true;
                e.Cancel();
                return;
            }
            // Overwrites any earlier entry for this host, so a restarted gesture starts with fresh
            // thresholds.
            _transformingDataDictionary[host] = new TransformingAdapterData
            {
                TouchingCount = 1,
                Permitted = host.PermittedTransform,
            };
        }

        /// <summary>
        /// Runs on a host's first delta past a threshold. Only the first host of an operation
        /// creates the builder and sets IsTransforming; later hosts join the existing operation.
        /// </summary>
        private void PrepairForStarted(IElementManipulationAdapter host)
        {
            var isTransforming = false;
            if (_operationBuilder == null)
            {
                isTransforming = true;
                _operationBuilder = new TransformElementsOperation.Builder(CurrentSlide);
            }
            // A host's targets are recorded only once per operation, even if the host completes
            // and starts again before the operation ends.
            if (!_transformedElements.Contains(host))
            {
                _operationBuilder.AppendRecordingSource(host.Targets);
                _transformedElements.Add(host);
            }
            _transformingElements.Add(host);
            if (isTransforming)
            {
                Transformer.GetTransformer(CurrentSlide).IsTransforming = true;
            }

            // The event lists the targets of every host that has joined, not just this one.
            var routedEventArgs = new ManipulateStartRoutedEventArgs(_getSlide(), _transformedElements.SelectMany(x => x.Targets).ToArray());
            host.NotifyStarted(routedEventArgs);
            host.Targets.OfType<ITransformSensitive>().ToArray().ForEach(t => t.TransformStarted(routedEventArgs));

            // The first host raises the event under the routed event the args carry. A host
            // joining an operation already in progress raises it as TransformAppendedEvent
            // instead.
            if (!isTransforming)
            {
                routedEventArgs.RoutedEvent = Transformer.TransformAppendedEvent;
            }
            routedEventArgs.Slide.RaiseEvent(routedEventArgs);
        }

        public void OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            var host = _getHost(sender);
            if (host == null)
                return;
            // Requires that OnManipulationStarted stored data for this host; the indexer throws
            // KeyNotFoundException otherwise.
            var data = _transformingDataDictionary[host];
            var permitted = data.Permitted;

            var touchingCount = e.Manipulators.Count();
            data.TouchingCount = touchingCount;
            // Each capability is allowed by either its rect-based or its matrix-based permission
            // flag.
            var enableScale = permitted.HasFlag(PermittedTransforms.CornerScale) || permitted.HasFlag(PermittedTransforms.ScaleTransform);
            var enableRotate = permitted.HasFlag(PermittedTransforms.Rotate) || permitted.HasFlag(PermittedTransforms.RotateTransform);
            var enableTranslate = permitted.HasFlag(PermittedTransforms.Translate) || permitted.HasFlag(PermittedTransforms.TranslateTransform);
            if (!data.HasRotated)
            {
                // If Nearly.Equals treats the rotation modulo 90 as close to 0 with tolerance 1,
                // the cumulative rotation must pass IsRotationBigEnough; otherwise HasRotated
                // becomes true at once. A rotation of 180 gives 0 and waits for the threshold,
                // while 45 counts as rotated immediately.
                data.HasRotated = Nearly.Equals(host.Rotation % 90d, 0, 1d) ? SelectionRotateTransformer.IsRotationBigEnough(e.CumulativeManipulation.Rotation, host.Targets.FirstOrDefault()?.Settings().ManipulationRotateThreshold ?? Double.MaxValue) : true;
            }
            if (!data.HasScaled)
            {
                // Scale and translation compare the length of the cumulative expansion or
                // translation vector. With no targets the threshold is Double.MaxValue, so these
                // flags never latch.
                data.HasScaled = e.CumulativeManipulation.Expansion.Length > (host.Targets.FirstOrDefault()?.Settings().ManipulationScaleThreshold ?? Double.MaxValue);
            }
            if (!data.HasTranslated)
            {
                data.HasTranslated = e.CumulativeManipulation.Translation.Length > (host.Targets.FirstOrDefault()?.Settings().ManipulationTranslateThreshold ?? Double.MaxValue);
            }

            // Until some threshold is passed, deltas are dropped, nothing is applied and the host
            // does not join the operation.
            if (data.HasTranslated || data.HasScaled || data.HasRotated)
            {
                if (!_transformingElements.Contains(host))
                {
                    PrepairForStarted(host);
                }
            }
            else
            {
                return;
            }
            // Translation past its threshold, with no scaling and zero cumulative rotation,
            // switches into translate-only mode. Otherwise rotation and scale each need their own
            // latched threshold.
            if (data.HasTranslated && !data.HasScaled && e.CumulativeManipulation.Rotation == 0)
            {
                SetOnlyTranslating(true);
            }
            else
            {
                enableRotate = enableRotate && data.HasRotated;
                enableScale = enableScale && data.HasScaled;
            }

            if (_isOnlyTranslating)
            {
                enableScale = false;
                enableRotate = false;
            }

            enableTranslate = enableTranslate && data.HasTranslated;

            // Disabled components become identity values: zero translation and rotation, scale
            // (1,1) and zero expansion.
            var delta = new ManipulationDelta(
                enableTranslate ? e.DeltaManipulation.Translation : new Vector(),
                enableRotate ? e.DeltaManipulation.Rotation : 0d,
                enableScale ? e.DeltaManipulation.Scale : new Vector(1d, 1d),
                enableScale ? e.DeltaManipulation.Expansion : new Vector());

            // Both apply paths receive the same filtered delta and ManipulationOrigin, and the
            // adapter picks which one runs.
            host.Apply((bounds, rotation) =>
            {
                Transformer.Transform(ref bounds, ref rotation, delta, e.ManipulationOrigin);
                return Tuple.Create(bounds, rotation);
            }, permitted => Tuple.Create(delta, e.ManipulationOrigin));

            // The matrix covers only this single delta, and IsAbsoluteMatrix ends up false after
            // the following line.
            var routedEventArgs = new ManipulatingRoutedEventArgs(_getSlide(), _transformedElements.SelectMany(x => x.Targets).ToArray())
            {
                TransformMatrix = Transformer.GetTransformMatrix(delta, e.ManipulationOrigin),
                IsAbsoluteMatrix = true

            };
            routedEventArgs.IsAbsoluteMatrix = false;
            routedEventArgs.CurrentBehavior = routedEventArgs.PrimaryBehavior;
            // Only IAdvancedTransformSensitive targets get the per-delta callback, and they get it
            // before the slide-level event is raised.
            host.Targets.OfType<IAdvancedTransformSensitive>().ToArray().ForEach(t => t.TransformDelta(routedEventArgs));
            routedEventArgs.Slide.RaiseEvent(routedEventArgs);
        }

        public void OnManipulationCanceled()
        {
            SetOnlyTranslating(false);
            // Restores only when an operation was started; hosts that never passed a threshold
            // have nothing recorded.
            _operationBuilder?.CancelAndRestore();
            var routedEventArgs =
                new ManipulateEndRoutedEventArgs(_getSlide(), _transformedElements.SelectMany(x => x.Targets).ToArray());
            try
            {
                // TransformCompleted goes to the targets of every host still holding gesture data,
                // while NotifyCompleted goes only to hosts still transforming.
                if (Transformer.GetTransformer(CurrentSlide).IsTransforming)
                {
                    _transformingElements.ForEach(x => x.NotifyCompleted());
                    _transformingDataDictionary.Keys.SelectMany(x => x.Targets).OfType<ITransformSensitive>().ToArray()
                        .ForEach(t => t.TransformCompleted(routedEventArgs));
                    routedEventArgs.Slide.RaiseEvent(routedEventArgs);
                }
            }
            finally
            {
                // Runs in finally, so all shared state is reset even if a notification throws.
                Transformer.GetTransformer(CurrentSlide).IsTransforming = false;
                PaintInputManager.SuspendMousePromotion = false;
                _transformingDataDictionary.Clear();
                _transformedElements.Clear();
                _transformingElements.Clear();
                _operationBuilder = null;
            }
            CurrentSlide.RefreshSelectionBoxes();
        }

        public void OnManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            SetOnlyTranslating(false);
            var host = _getHost(sender);
            if (host == null)
                return;

            TransformingAdapterData data;
            // A missing host is tolerated only when no other gesture remains. In that case data
            // stays null and angle alignment is skipped; with other gestures still running, it
            // throws.
            if (!_transformingDataDictionary.TryGetValue(host, out data))
            {
                var remainCount = _transformingDataDictionary.Count;
                if (remainCount > 0)
                    throw new KeyNotFoundException(
                        $"结束手势变换时，未找到变换中的元素。这意味着结束手势的操作无法正常完成。剩余个数：{remainCount}。");
            }


            if (Transformer.GetTransformer(CurrentSlide).IsTransforming)
            {
                if (data != null && data.HasRotated)
                {
                    // A rotated gesture snaps to FindNearestAngle's Item1 when its Item2 is below
                    // the align threshold, which falls back to 0 with no targets.
                    host.AlignAngle((originAngle, align) =>
                    {
                        var pair = SelectionRotateTransformer.FindNearestAngle(originAngle);
                        var minAngle = pair.Item2;
                        if (minAngle < (host.Targets.FirstOrDefault()?.Settings().ManipulationRotateAlignThreshold ?? 0))
                        {
                            align(pair.Item1);
                        }
                    });
                }

                // NotifyCompleted pairs with the NotifyStarted call in PrepairForStarted, so it
                // only runs for hosts that joined.
                if (host.CanManipulate && _transformingElements.Contains(host))
                {
                    host.NotifyCompleted();
                }
            }
            // Removing the entry first lets the emptiness checks below detect that this was the
            // last running gesture.
            _transformingDataDictionary.Remove(host);
            var routedEventArgs =
                new ManipulateEndRoutedEventArgs(_getSlide(), _transformedElements.SelectMany(x => x.Targets).ToArray())
                {
                    IsAbsoluteMatrix = false,
                };


            if (_transformingElements.Contains(host))
            {
                _transformingElements.Remove(host);
                host.Targets.OfType<ITransformSensitive>().ToArray()
                    .ForEach(t => t.TransformCompleted(routedEventArgs));
            }

            // The end event is raised once per operation, when the last gesture finishes.
            if (_operationBuilder != null && !_transformingDataDictionary.Any())
            {
                routedEventArgs.Slide.RaiseEvent(routedEventArgs);
            }


            if (!_transformingDataDictionary.Any())
            {
                PaintInputManager.SuspendMousePromotion = false;
                if (_operationBuilder != null)
                {
                    // Handlers of the end event can set SuppressOperation to keep this transform
                    // out of the undo history.
                    if (!routedEventArgs.SuppressOperation)
                    {
                        var operation = _operationBuilder.RecordTarget();
                        Board.GetUndoRedoProvider(CurrentSlide).Insert(operation);
                    }
                }
                // _transformingElements is not cleared here because each host already removed
                // itself above.
                Transformer.GetTransformer(CurrentSlide).IsTransforming = false;
                _transformedElements.Clear();
                _operationBuilder = null;
                CurrentSlide.RefreshSelectionBoxes();
            }
        }

        /// <summary>
        /// Inertia and boundary feedback are subscribed to but do nothing.
        /// </summary>
        public void OnManipulationInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e)
        {
        }

        public void OnManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
        }
    }
}
