/*
 * Coordinates one transform gesture (move, rotate or scale) over a primary target and any number
 * of secondary targets on a slide. StartTransform snapshots each target's start bounds and angle,
 * opens an undo transaction unless an outer one exists, records the source state and raises start
 * notifications. The PerformTransform overloads drive the primary target and then recompute every
 * secondary target from its snapshot. CompleteTransform raises end notifications, restores on
 * cancel, records or rolls back the operation and clears the gesture state. Calls must run Start,
 * then any number of Perform calls, then Complete.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Documents;
using Sytazo.Linq;
using Sytazo.Paint.Framework.Elements;
using Sytazo.Paint.Framework.Level;
using Sytazo.Windows;
using Sytazo.Windows.Mathematics;
using Sytazo.Paint.Framework.Operations;
using Sytazo.ComponentModel;

namespace Sytazo.Paint.Framework
{
    #region Record history

    /// <summary>
    /// One instance serves a slide; it is in the transforming state from StartTransform until
    /// CompleteTransform clears _primaryTarget.
    /// </summary>
    internal class CoTransformer
    {
        private readonly Slide _slide;
        private TransformBehavior _behavior;
        /// <summary>
        /// Non-null only during a gesture; IsTransforming and the precondition in CompleteTransform
        /// both depend on it.
        /// </summary>
        private ITransformAdapter _primaryTarget;
        private Rect _primaryOriginBounds;  // 最初选中元素的外接矩形
        private double _primaryOriginAngle;
        /// <summary>
        /// Kept parallel to _secondaryOriginBounds and _secondaryOriginAngles, so index i in each
        /// of the three arrays refers to the same target.
        /// </summary>
        private ITransformAdapter[] _secondaryTargets;
        private Rect[] _secondaryOriginBounds;   // 最初选中元素的外接矩形的数组
        private double[] _secondaryOriginAngles;
        private Element[] _allElements;
        /// <summary>
        /// Null before StartTransform and after CompleteTransform; the Rect and Vector
        /// PerformTransform overloads return early while it is null.
        /// </summary>
        private Element[] _primaryElements;
        private Element[] _secondaryElements;
        private Dictionary<Element, Rect> _originBoundsDictionary;   // 选中元素及其最初外接矩形的字典
        /// <summary>
        /// Records the source state at start and the target state at completion to build the
        /// undoable operation; null outside a gesture.
        /// </summary>
        private TransformElementsOperation.Builder _operationBuilder;
        /// <summary>
        /// Null when the gesture runs inside an outer transaction, and after completion.
        /// </summary>
        private IUndoRedoTransaction _transaction;
        /// <summary>
        /// Exists only in ProxyWithBody mode; the Vector overload of PerformTransform then moves
        /// this proxy instead of the real elements.
        /// </summary>
        private TransformProxy _transformProxy;
        private TransformProxyBehavior _proxyBehavior;

        internal CoTransformer(Slide slide)
        {
            _slide = slide;
        }

        /// <summary>
        /// Compares the current bounds and rotation of the primary target, then of each secondary
        /// target, with the snapshots from StartTransform, using 1e-05 as the tolerance passed to
        /// Nearly.Equals, and stops at the first difference.
        /// </summary>
        private bool HasAnyChanged
        {
            get
            {
                var isChanged = !Nearly.Equals(_primaryTarget.Bounds, _primaryOriginBounds, 1e-05)
                    // For PerformRotate 等可能不会更新 Bounds 的函数，
                    // 需要额外对 Rotation 做对比
                    || !Nearly.Equals(_primaryTarget.Rotation, _primaryOriginAngle, 1e-05);

                if (!isChanged)
                {
                    var changedIndex = 0;
                    // Secondary targets are compared index by index with the snapshots in
                    // _secondaryOriginBounds and _secondaryOriginAngles, which StartTransform
                    // captured in the same order as _secondaryTargets.
                    foreach (var transformAdapter in _secondaryTargets)
                    {
                        isChanged = !Nearly.Equals(transformAdapter.Bounds, _secondaryOriginBounds[changedIndex], 1e-05)
                            || !Nearly.Equals(transformAdapter.Rotation, _secondaryOriginAngles[changedIndex], 1e-05);
                        if (isChanged)
                        {
                            break;
                        }
                        changedIndex++;
                    }
                }

                return isChanged;
            }
        }

        /// <summary>
        /// Setting the current value again does nothing. ProxyWithBody reads the gesture state and
        /// calls RestoreTransform, so it must be set while a gesture is in progress; values other
        /// than the two cases only store the value.
        /// </summary>
        internal TransformProxyBehavior ProxyBehavior
        {
            get => _proxyBehavior;
            set
            {
                if (_proxyBehavior == value)
                    return;
                _proxyBehavior = value;
                switch (value)
                {
                    case TransformProxyBehavior.None:
                        _transformProxy?.Hide();
                        _transformProxy = null;
                        break;
                    case TransformProxyBehavior.ProxyWithBody:
                        // The proxy is built from _originBoundsDictionary, the original bounds of
                        // every transforming element, and the real elements are then restored to
                        // their start state, so only the translucent preview shows the move.
                        _transformProxy = new TransformProxy(_slide, _originBoundsDictionary);
                        RestoreTransform();
                        _transformProxy.Show();
                        break;
                    default:
                        break;
                }
            }
        }

        internal bool IsTransforming
        {
            get { return _primaryTarget != null; }
        }

        /// <summary>
        /// Begins a gesture that must end with CompleteTransform; key events on the slide stay
        /// suspended until then.
        /// </summary>
        internal void StartTransform
        (
            [NotNull] ITransformAdapter primaryTarget,
            [CanBeNull] IEnumerable<ITransformAdapter> secondaryTargets,
            TransformBehavior behavior,
            TransformStepKind stepKind,
            bool isInOuterTransaction
        )
        {
            // Resumed at the start of CompleteTransform.
            _slide.SuspendKeyEvents();

            _behavior = behavior;
            _primaryTarget = primaryTarget;
            _primaryOriginAngle = _primaryTarget.Rotation;  // 获取primaryTarget当前的旋转角度

            // Throws NotSupportedException if the primary mixes group-inner and outer elements.
            var isGroupInnerTransform = AreAllGroupInnerElements(primaryTarget.Elements);
            GroupElementBase groupElement = null;
            if (isGroupInnerTransform)
            {
                // The group of the first element is taken as the group for the whole gesture.
                groupElement = primaryTarget.Elements.First().VisualAncestor<GroupElementBase>();
            }

            // Secondary targets are only extended or replaced when the primary is a selection;
            // other adapters keep the caller's list.
            var primarySelection = primaryTarget as SelectionTransformer;
            if (primarySelection != null)
            {
                if (isGroupInnerTransform)
                {
                    var firstElement = primaryTarget.Elements.First();
                    // If the first element is not group-inner-selected, the caller's secondary
                    // list is left unchanged.
                    if (firstElement.IsGroupInnerSelected())
                    {
                        // In this branch the passed-in secondaryTargets are replaced, not merged.
                        if (groupElement is IGroupInnerSelection groupInnerSelection)
                        {
                            // 如果选中至少两个组合内元素，将选中的组合内元素全部进行变换
                            secondaryTargets = groupElement.Elements
                                .Where(e => e.IsGroupInnerSelected())
                                .Except(new[] { firstElement })
                                .Select(x => new SelectionTransformer(groupInnerSelection.GetSelectionOperator(x)));
                        }
                    }
                }
                else
                {
                    // 当非组合内元素变换的情况下，加上其选择框里的变换元素
                    secondaryTargets = (secondaryTargets ?? Enumerable.Empty<ITransformAdapter>())
                        .Union
                        (
                            from x in _slide
                                .GetSelectionOperators()
                                .Where(x => !Equals(x, primarySelection.Owner))
                                .Where
                                (
                                    x => x.SelectedElements.All(e => !e.GetIsLocked() && !e.IsGroupInnerSelected())
                                )
                            select new SelectionTransformer(x)
                        );
                }
            }

            // Materialised once so that _secondaryTargets, _secondaryOriginBounds and
            // _secondaryOriginAngles share the same indexing for the whole gesture.
            _secondaryTargets = secondaryTargets as ITransformAdapter[] ?? secondaryTargets?.ToArray() ?? new ITransformAdapter[0];
            // Snapshots taken before any change, so every later step computes secondary targets
            // from their start state instead of from the previous step.
            _secondaryOriginBounds = _secondaryTargets.Select(x => x.Bounds).ToArray();
            _secondaryOriginAngles = _secondaryTargets.Select(x => x.Rotation).ToArray();

            // Active only when DebuggingProperties.IsDebug is set; it throws if one element
            // belongs to two targets.
            CheckDuplicatedElementsInTransformAdapters();
            // Distinct keeps each element to a single key, which ToDictionary needs because it
            // throws on duplicate keys.
            _originBoundsDictionary = new[] { _primaryTarget }.Union(_secondaryTargets).SelectMany(x => x.Elements).Distinct().ToDictionary(x => x, x => x.Bounds);
            _primaryElements = _primaryTarget.Elements.ToArray();
            _secondaryElements = _secondaryTargets.SelectMany(x => x.Elements).ToArray();
            // Union drops elements that appear in both the primary and the secondary lists.
            _allElements = _primaryElements.Union(_secondaryElements).ToArray();

            // Inside an outer transaction the caller owns commit and rollback, so _transaction stays
            // null.
            if (!isInOuterTransaction)
            {
                _transaction = _slide.GetUndoRedoProvider().BeginTransaction();
            }
            _operationBuilder = new TransformElementsOperation.Builder(_slide);
            // For a group-inner transform, the group, not its inner elements, is recorded as the
            // source.
            if (isGroupInnerTransform)
            {
                _operationBuilder.RecordSource(new Element[] { groupElement });
            }
            else
            {
                _operationBuilder.RecordSource(_allElements);
            }

            // A single args instance is shared by all start steps, so each step sets
            // CurrentBehavior before it runs.
            var args = new ManipulateStartRoutedEventArgs(_slide, _primaryElements)
            {
                PrimaryBehavior = behavior,
                CurrentBehavior = behavior,
                TransformingElements = _allElements,
                IsAbsoluteMatrix = true
            };

            // For a selection, its owner is notified first, and the owner's bounds, not the
            // adapter's, become the primary origin used for offsets and scale ratios.
            if (primaryTarget is SelectionTransformer primaryTransformer)
            {
                primaryTransformer.Owner.NotifyTransformStarting(args);
                _primaryOriginBounds = primaryTransformer.Owner.Bounds;
            }
            else
            {
                _primaryOriginBounds = _primaryTarget.Bounds;
            }

            // Runs in order: primary elements and the group are told with the gesture behavior,
            // then the primary target starts, then secondary elements are told with
            // CurrentBehavior Secondary, then secondary targets start, and finally the slide-level
            // start event is raised with CurrentBehavior set back to the primary behavior.
            PaintAggregateExceptionBuilder.DoActionsWithException
                (() =>
                 {
                     _primaryElements.OfType<ITransformSensitive>().ForEachWithPaintException(x => x.TransformStarted(args));
                     // The group gets TransformStarted here and again in the secondary pass below,
                     // each time with a different CurrentBehavior.
                     if (isGroupInnerTransform && groupElement is ITransformSensitive t) t.TransformStarted(args);
                 },
                 () => _primaryTarget.StartTransform(args),
                 () =>
                 {
                     args.CurrentBehavior = TransformBehavior.Secondary;
                     _secondaryElements.OfType<ITransformSensitive>().ForEachWithPaintException(x => x.TransformStarted(args));
                     if (isGroupInnerTransform && groupElement is ITransformSensitive t) t.TransformStarted(args);
                 },
                 () => _secondaryTargets.ForEachWithPaintException(x => x.StartTransform(args)),
                 () =>
                 {
                     args.CurrentBehavior = args.PrimaryBehavior;
                     _slide.RaiseEvent(args);
                 });
        }

        /// <summary>
        /// Starts with the primary elements and adds every secondary element; Add returns false
        /// when an earlier target already holds the element.
        /// </summary>
        private void CheckDuplicatedElementsInTransformAdapters()
        {
            if (!DebuggingProperties.IsDebug) return;
            var container = new HashSet<Element>(_primaryTarget.Elements);
            foreach (var elementsTarget in _secondaryTargets)
            {
                foreach (var element in elementsTarget.Elements)
                {
                    if (!container.Add(element))
                    {
                        throw new InvalidOperationException($"[Debug] 元素 {element}[{element.Name}] " +
                                                            "被重复添加到主变换和从变换中。" +
                                                            "很有可能出现多个选择框选择了同一个元素的情况。");
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when every element is group-inner, and false when none are. It throws
        /// NotSupportedException as soon as both kinds have been seen; for example, [inner, outer]
        /// throws on the second element.
        /// </summary>
        private bool AreAllGroupInnerElements([NotNull] IList<Element> elements)
        {
            // 如果 elements 是空的，则表示不是全是组合元素
            if (!elements.Any())
                return false;

            var hasGroupInnerElement = false;
            var hasNonGroupInnerElement = false;

            foreach (var element in elements)
            {
                if (element.IsGroupInnerElement())
                    hasGroupInnerElement = true;
                else
                    hasNonGroupInnerElement = true;

                if (hasNonGroupInnerElement && hasGroupInnerElement)
                    throw new NotSupportedException("不支持同时对组合内部元素和组合外的元素同时变换");
            }

            return hasGroupInnerElement;
        }

        /// <summary>
        /// Ends the gesture begun by StartTransform. Whatever the notification steps do, the
        /// finally block settles the undo record and clears the gesture state so that a new
        /// StartTransform can follow.
        /// </summary>
        internal void CompleteTransform(
            bool isCanceled,
            CancelReason cancelResReason
        )
        {
            // Key events are resumed before the precondition check, so they are resumed even when
            // that check throws.
            _slide.ResumeKeyEvents();

            if (_primaryTarget == null)
            {
                throw new InvalidOperationException("在 CompleteTransform 之前，必须先 StartTransform。");
            }

            // Cancel puts the primary and secondary targets back to their start bounds and angles
            // before any handler sees the end event.
            if (isCanceled)
            {
                RestoreTransform();
            }

            var args = new ManipulateEndRoutedEventArgs(_slide, _primaryElements)
            {
                PrimaryBehavior = _behavior,
                CurrentBehavior = _behavior,
                IsCanceled = isCanceled,
                CancelReason = cancelResReason,
                TransformingElements = _allElements,
                IsAbsoluteMatrix = true
            };
            // Recomputed from _primaryElements with the same group rule as StartTransform, not
            // stored from the start.
            var isGroupInnerTransform = AreAllGroupInnerElements(_primaryElements);
            GroupElementBase groupElement = null;
            if (isGroupInnerTransform)
            {
                groupElement = _primaryElements.First().VisualAncestor<GroupElementBase>();
            }

            try
            {
                // Runs in order: primary elements and the group complete, then secondary elements
                // and the group complete with CurrentBehavior Secondary. A handler that sets
                // args.IsCanceled on an uncanceled gesture triggers a restore to the start state.
                // Then the primary target, the secondary targets and finally the slide event
                // complete.
                PaintAggregateExceptionBuilder.DoActionsWithException
                    (
                     () =>
                     {
                         _primaryElements.OfType<ITransformSensitive>().ForEachWithPaintException(x => x.TransformCompleted(args));
                         if (isGroupInnerTransform && groupElement is ITransformSensitive t) t.TransformCompleted(args);
                     },
                     () => args.CurrentBehavior = TransformBehavior.Secondary,
                     () =>
                     {
                         _secondaryElements.OfType<ITransformSensitive>().ForEachWithPaintException(x => x.TransformCompleted(args));
                         if (isGroupInnerTransform && groupElement is ITransformSensitive t) t.TransformCompleted(args);
                     },
                     () => { if (!isCanceled && args.IsCanceled) { RestoreTransform(); } },
                     () =>
                     {
                         args.CurrentBehavior = args.PrimaryBehavior;
                         _primaryTarget.CompleteTransform(args);
                     },
                     () =>
                     {
                         args.CurrentBehavior = TransformBehavior.Secondary;
                         _secondaryTargets.ForEachWithPaintException(x => x.CompleteTransform(args));
                     },
                     () =>
                     {
                         args.CurrentBehavior = args.PrimaryBehavior;
                         _slide.RaiseEvent(args);
                     }
                    );
            }
            finally
            {
                // On cancel the recording is discarded and this class's own transaction is rolled
                // back; an outer transaction is left to its owner.
                if (isCanceled)
                {
                    _operationBuilder.CancelRecording();
                    _transaction?.Rollback();
                }
                else if (HasAnyChanged)
                {
                    // Elements that handlers reported as suppressed are removed from the recording
                    // before the check for changes.
                    _operationBuilder.IgnoreRecordingSource(args.ElementsThatOperationHasSuppressed);
                    if (_operationBuilder.AnyElementsChanged)
                    {
                        var op = _operationBuilder.RecordTarget();
                        // With its own transaction, the operation joins that transaction; inside
                        // an outer one, it goes directly to the slide's undo provider, if there is
                        // one.
                        if (_transaction != null)
                        {
                            _transaction.Insert(op);
                        }
                        else
                        {
                            _slide.GetUndoRedoProvider()?.Insert(op);
                        }
                    }
                }
                // With an outer transaction _transaction is null, so commit and dispose are left
                // to that transaction's owner.
                _transaction?.Commit();

                // Clearing _primaryTarget ends IsTransforming, and a null _primaryElements makes
                // later Rect and Vector PerformTransform calls return early.
                _operationBuilder = null;
                _transaction?.Dispose();
                _transaction = null;
                _primaryTarget = null;
                _primaryElements = null;
                _secondaryTargets = null;
                _secondaryElements = null;
                _allElements = null;
                _originBoundsDictionary = null;
            }
        }

        /// <summary>
        /// Sizes the primary target to targetBounds and applies its desired bounds and rotation
        /// without rounding, unlike the other overloads. Secondary targets still follow the desired
        /// state rounded by ToRemote.
        /// </summary>
        public void PerformTransform(Rect targetBounds, object[] args)
        {
            if (_primaryElements == null) return;

            _primaryTarget.PerformTransform(targetBounds, args);
            _primaryTarget.Apply(_primaryTarget.DesiredBounds, _primaryTarget.DesiredRotation);

            PerformSecondaryTransform();
        }

        /// <summary>
        /// Moves the primary target by a screen offset, applies the result directly or only offsets
        /// the proxy, and raises a Manipulating event when the elements really move.
        /// </summary>
        internal void PerformTransform(Vector movedOffset, object[] args)
        {
            if (_primaryElements == null || _primaryTarget.Elements.Count <= 0)
                return;

            // Inside a group, the offset is rotated by the negative group rotation into group
            // space. For example, with a group rotated 90°, a move of (10,0) becomes about
            // (0,-10).
            var firstElement = _primaryTarget.Elements.First();
            var groupElement = firstElement.VisualAncestor<GroupElementBase>();
            if (groupElement != null)
            {
                movedOffset *= new RotateTransform(-groupElement.Rotation).Value;
            }

            _primaryTarget.PerformTransform(movedOffset, args);

            // Offset of the desired position from the start position; it is used only to move the
            // proxy.
            var dif = _primaryTarget.DesiredBounds.Location - _primaryOriginBounds.Location;

            // In None mode the real elements move, the secondary targets follow and a Manipulating
            // event is raised. In proxy mode only the proxy is offset, the elements stay where
            // RestoreTransform left them, and no event is raised.
            switch (ProxyBehavior)
            {
                case TransformProxyBehavior.None:
                    _primaryTarget.Apply(_primaryTarget.DesiredBounds.ToRemote(), _primaryTarget.DesiredRotation.ToRemote());
                    PerformSecondaryTransform();
                    var manipulating = new ManipulatingRoutedEventArgs(_slide, _primaryElements)
                    {
                        PrimaryBehavior = _behavior,
                        CurrentBehavior = _behavior,
                        DesiredBounds = _primaryTarget.DesiredBounds.ToRemote(),
                        DesiredRotation = _primaryTarget.DesiredRotation.ToRemote(),
                        IsAbsoluteMatrix = true,
                        TransformMatrix = GetTransformMatrix(movedOffset)
                    };
                    manipulating.CurrentBehavior = manipulating.PrimaryBehavior;
                    _slide.RaiseEvent(manipulating);
                    break;
                default:
                    _transformProxy.Offset = dif;
                    break;
            }
        }

        /// <summary>
        /// Builds a pure translation from the offset, which may already be rotated into group
        /// space; scale and rotation stay at identity.
        /// </summary>
        private Matrix GetTransformMatrix(Vector movedOffset)
        {
            return new Matrix() { OffsetX = movedOffset.X, OffsetY = movedOffset.Y };
        }

        /// <summary>
        /// Unlike the other overloads, this one has no check for an active gesture, so it must only
        /// be called between StartTransform and CompleteTransform.
        /// </summary>
        internal void PerformTransform(double rotatedAngle, object[] args)
        {
            _primaryTarget.PerformTransform(rotatedAngle, args);
            _primaryTarget.Apply(_primaryTarget.DesiredBounds.ToRemote(), _primaryTarget.DesiredRotation.ToRemote());

            PerformSecondaryTransform();
        }

        /// <summary>
        /// Extra arguments passed to secondary adapters, which receive none of the gesture's own
        /// arguments.
        /// </summary>
        private static readonly object[] EmptyArgs = new object[0];

        /// <summary>
        /// Passes the same old and new values to the secondary helpers. The translation offset is
        /// therefore zero, the scale ratios are (0,0,1,1) and the angle delta is zero, which
        /// returns each secondary target to its snapshot.
        /// </summary>
        private void RestoreTransform()
        {
            _primaryTarget.Apply(_primaryOriginBounds, _primaryOriginAngle);
            PerformSecondaryTransform(_primaryOriginBounds, _primaryOriginBounds, _primaryOriginAngle, _primaryOriginAngle);
        }

        /// <summary>
        /// Maps from the start-time origin to the current desired state rounded to three decimals.
        /// </summary>
        private void PerformSecondaryTransform()
        {
            PerformSecondaryTransform(_primaryOriginBounds, _primaryTarget.DesiredBounds.ToRemote(), _primaryOriginAngle, _primaryTarget.DesiredRotation.ToRemote());
        }

        /// <summary>
        /// Chooses the rule by gesture behavior: Rotate adds an angle delta, Translate adds a
        /// top-left offset, and every other behavior is treated as scaling.
        /// </summary>
        private void PerformSecondaryTransform(Rect oldBounds, Rect newBounds, double oldAngle, double newAngle)
        {
            if (_behavior == TransformBehavior.Rotate)
            {
                PerformSecondaryRotation(oldAngle, newAngle, PerformSecondaryTransformForRotation);
            }
            else if (_behavior == TransformBehavior.Translate)
            {
                PerformSecondaryTranslation(oldBounds, newBounds, PerformSecondaryTransformForBounds);
            }
            else
            {
                PerformSecondaryScaling(oldBounds, newBounds, PerformSecondaryTransformForBounds);
            }
        }

        /// <summary>
        /// Sizes the secondary target to newBounds and applies those bounds with whatever rotation
        /// the adapter then desires.
        /// </summary>
        private void PerformSecondaryTransformForBounds(
            ITransformAdapter target,
            Rect oldBounds,
            Rect newBounds)
        {
            target.PerformTransform(newBounds, EmptyArgs);
            target.Apply(newBounds, target.DesiredRotation);
        }

        /// <summary>
        /// Rotates the secondary target to newAngle and applies its own desired bounds at that
        /// angle.
        /// </summary>
        private void PerformSecondaryTransformForRotation(
            ITransformAdapter target,
            double oldAngle,
            double newAngle)
        {
            target.PerformTransform(newAngle, EmptyArgs);
            target.Apply(target.DesiredBounds, newAngle);
        }

        private void PerformSecondaryTranslation(
          Rect oldBounds,
          Rect newBounds,
          Action<ITransformAdapter, Rect, Rect> perform)
        {
            // For example, a primary whose origin top-left is (100,50) and is now at (130,40)
            // gives an offset of (30,-10), so a secondary snapshot (0,0,20,20) moves to
            // (30,-10,20,20) with its size unchanged.
            var offset = newBounds.TopLeft - oldBounds.TopLeft;
            _secondaryTargets.ForEach((target, i) =>
            {
                // Targets that contain an element which does not permit this behavior are skipped
                // and stay where they are.
                if (!FilterTransform(target))
                    return;

                var originBounds = _secondaryOriginBounds[i];

                var beforeBounds = originBounds;
                var afterBounds = originBounds;
                afterBounds.Offset(offset);

                perform(target, beforeBounds, afterBounds);
            });
        }

        private void PerformSecondaryScaling(
            Rect oldBounds,
            Rect newBounds,
            Action<ITransformAdapter, Rect, Rect> perform)
        {
            // The ratios are relative to the primary origin: X and Y are the shift of the left and
            // top edges as a fraction of the old width and height, and Width and Height are the
            // size factors. For example, old (0,0,100,50) to new (10,0,200,50) gives (0.1,0,2,1),
            // so a snapshot (20,20,40,10) becomes (24,20,80,10).
            var boundsRatio = new Rect(
                (newBounds.X - oldBounds.X) / oldBounds.Width,
                (newBounds.Y - oldBounds.Y) / oldBounds.Height,
                newBounds.Width / oldBounds.Width,
                newBounds.Height / oldBounds.Height);

            _secondaryTargets.ForEach((target, i) =>
            {
                if (!FilterTransform(target))
                {
                    return;
                }

                var originBounds = _secondaryOriginBounds[i];
                var beforeBounds = originBounds;
                var afterBounds = new Rect(
                    originBounds.X + originBounds.Width * boundsRatio.X,
                    originBounds.Y + originBounds.Height * boundsRatio.Y,
                    originBounds.Width * boundsRatio.Width,
                    originBounds.Height * boundsRatio.Height);
                perform(target, beforeBounds, afterBounds);
            });
        }

        private void PerformSecondaryRotation(
            double oldAngle,
            double newAngle,
            Action<ITransformAdapter, double, double> perform)
        {
            // For example, a primary turned from 0° to 30° gives a delta of 30, so a secondary
            // target that started at 45° is set to 75°.
            var angleDelta = newAngle - oldAngle;

            _secondaryTargets.ForEach((target, i) =>
            {
                if (!FilterTransform(target))
                    return;

                var originAngle = _secondaryOriginAngles[i];

                var beforeAngle = originAngle;
                var afterAngle = originAngle + angleDelta;

                perform(target, beforeAngle, afterAngle);
            });
        }

        /// <summary>
        /// True only if every element of the target permits all flags required by the current
        /// behavior. HasFlag needs every required bit, and a target with no elements passes.
        /// </summary>
        private bool FilterTransform(ITransformAdapter target)
        {
            return target.Elements.All
                (
                    e =>
                    {
                        var transforms = e.GetPermittedTransform();
                        return transforms.HasFlag(_behavior.ToPermittedTransforms());
                    }
                );
        }
    }

    #endregion Record history

    /// <summary>
    /// Because of the Conditional attribute, calls to DebugWriteLine, including the evaluation of
    /// their arguments, are kept only in builds that define the symbol DEBUG_不开启.
    /// </summary>
    internal static class TransformerDebugger
    {
        [Conditional("DEBUG_不开启")]
        public static void DebugWriteLine(string message)
        {
        }
    }

    /// <summary>
    /// 变换器相关数据的精度辅助类。主要对旋转角和Bounds进行一定逻辑处理，用于修改精度与放缩产生的误差，防止本地与
    /// 远端的偶发不一致问题。
    /// </summary>
    internal static class RemoteDataPrecisionHelper
    {
        /// <summary>
        /// 修改精度，将数值四舍五入到小数点后 3 位
        /// </summary>
        public static double ToRemote(this double dValue)
        {
            // With no mode given, Math.Round rounds midpoints to even; a value that is not a
            // midpoint, such as 1.23456, becomes 1.235.
            return System.Math.Round(dValue, 3);
        }

        public static Rect ToRemote(this Rect value)
        {
            // Left, Top, Width and Height are each rounded on their own, so Right can differ from
            // rounding Right directly. For example, (0.0004,0,1.0004,1) becomes (0,0,1,1), giving
            // Right 1 where rounding 1.0008 would give 1.001.
            return new Rect(value.Left.ToRemote(), value.Top.ToRemote(), value.Width.ToRemote(), value.Height.ToRemote());
        }
    }
}
