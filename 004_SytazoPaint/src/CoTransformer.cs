/*
 * Moves one primary transform adapter and any secondary adapters together, and records the result
 * for undo. StartTransform snapshots every adapter's bounds and rotation, opens recording and
 * notifies elements. Each PerformTransform overload drives the primary adapter, and
 * PerformSecondaryTransform then maps the primary's change from its start snapshot onto each
 * secondary: an angle delta for rotation, an offset for translation, or a proportional ratio for
 * anything else. CompleteTransform notifies, restores on cancel, inserts an undo operation when
 * something changed, and clears all per-transform state. Calls must go StartTransform, then any
 * PerformTransform calls, then CompleteTransform.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

using Sytazo.Diagnostics.Annotations;
using Sytazo.Diagnostics.Logging;
using Sytazo.Linq;
using Sytazo.Mathematics;
using Sytazo.Paint.Actions;
using Sytazo.Paint.Operations;

namespace Sytazo.Paint
{
    /// <summary>
    /// 协变形器，支持协同变形。
    /// </summary>
    internal class CoTransformer
    {
        private readonly Slide _slide;

        /// <summary>
        /// Fixed at StartTransform; it picks how secondaries follow the primary and which
        /// permission FilterTransform demands.
        /// </summary>
        private TransformBehavior _behavior;
        private ITransformAdapter _primaryTarget;
        /// <summary>
        /// Primary snapshot from StartTransform, used by HasAnyChanged, RestoreTransform and as the
        /// "old" side of every secondary mapping.
        /// </summary>
        private Rect _primaryOriginBounds;
        private double _primaryOriginAngle;

        /// <summary>
        /// These three arrays are parallel: index i of the bounds and angle arrays is the start
        /// snapshot of _secondaryTargets[i], and the ForEach lambdas rely on that pairing.
        /// </summary>
        private ITransformAdapter[] _secondaryTargets;
        private Rect[] _secondaryOriginBounds;
        private double[] _secondaryOriginAngles;

        private Element[] _allElements;
        private Element[] _primaryElements;
        private Element[] _secondarylElements;

        /// <summary>
        /// Each element's bounds at start, keyed by element, handed to the TransformProxy.
        /// </summary>
        private Dictionary<Element, Rect> _originBoundsDictionary;

        /// <summary>
        /// The builder records element state at start (RecordSource) and at completion
        /// (RecordTarget); _transaction is null when an outer transaction is in use.
        /// </summary>
        private TransformElementsOperation.Builder _operationBuilder;
        private Sytazo.Documents.IUndoRedoTransaction _transaction;

        private TransformProxy _transformProxy;
        private TransformProxyBehavior _proxyBehavior;

        internal CoTransformer(Slide slide)
        {
            _slide = slide;
        }

        /// <summary>
        /// Compares the primary's current Bounds and Rotation with its snapshot, then each
        /// secondary with its own snapshot in order, stopping at the first difference; only a
        /// non-canceled CompleteTransform reads it, to decide whether an undo operation is worth
        /// inserting.
        /// </summary>
        private bool HasAnyChanged
        {
            get
            {
                bool changed = !Nearly.Equals(_primaryTarget.Bounds, _primaryOriginBounds) ||
                               !Nearly.Equals(_primaryTarget.Rotation, _primaryOriginAngle);

                if (!changed)
                {
                    // 原目标没有变化
                    int i = 0;
                    // i walks in step with _secondaryTargets so each target is compared against
                    // its own snapshot.
                    foreach (var secondaryTarget in _secondaryTargets)
                    {
                        changed = !Nearly.Equals(secondaryTarget.Bounds, _secondaryOriginBounds[i]) ||
                                  !Nearly.Equals(secondaryTarget.Rotation, _secondaryOriginAngles[i]);
                        if (changed)
                        {
                            // 只有没有变化的时候，才需要检查，因为检查本质上是等值比较
                            break;
                        }

                        i++;
                    }
                }

                return changed;
            }
        }


        /// <summary>
        /// 获取或设置代理行为。
        /// </summary>
        /// <value>
        /// 代理行为。
        /// </value>
        internal TransformProxyBehavior ProxyBehavior
        {
            get
            {
                return _proxyBehavior;
            }

            // Setting the same value is a no-op. None hides and drops the proxy; ProxyWithBody
            // builds a proxy from the start snapshot and calls RestoreTransform, which reads
            // _primaryTarget, so it must be set while IsTransforming is true.
            set
            {
                if (_proxyBehavior == value)
                {
                    return;
                }

                _proxyBehavior = value;

                switch (value)
                {
                    case TransformProxyBehavior.None:
                        _transformProxy?.Hide();
                        _transformProxy = null;
                        break;
                    case TransformProxyBehavior.ProxyOnly:
                        throw new NotImplementedException();
                    case TransformProxyBehavior.ProxyWithBody:
                        _transformProxy = new TransformProxy(_slide, _originBoundsDictionary);
                        // Elements go back to their start geometry before the proxy is shown; from
                        // then on translation only moves the proxy.
                        RestoreTransform();
                        _transformProxy.Show();
                        break;
                }
            }
        }

        /// <summary>
        /// True from StartTransform until CompleteTransform's finally block clears _primaryTarget.
        /// </summary>
        internal bool IsTransforming => _primaryTarget != null;
        
        internal void StartTransform([NotNull]ITransformAdapter primaryTarget, [CanBeNull]IEnumerable<ITransformAdapter> secondaryTargets, TransformBehavior behavior, TransformStepKind stepKind, bool isInOuterTransaction)
        {
            // Suspended here and resumed at the top of CompleteTransform, so key events stay off
            // for the whole gesture.
            _slide.SuspendKeyEvents();
            _behavior = behavior;
            _primaryTarget = primaryTarget;

            _primaryOriginBounds = _primaryTarget.Bounds;
            _primaryOriginAngle = _primaryTarget.Rotation;

            // When the primary is a selection, every other selection operator on the slide whose
            // selected elements are all unlocked joins the secondaries, each wrapped in a new
            // SelectionTransformer.
            if (primaryTarget is SelectionTransformer)
            {
                var primarySelection = (SelectionTransformer)primaryTarget;
                secondaryTargets = (secondaryTargets ?? Enumerable.Empty<ITransformAdapter>())
                    .Union(_slide.GetSelectionOperators()
                                 .Where(x => !Equals(x, primarySelection.Owner))
                                 .Where(x => x.SelectedElements.All(e => !e.GetIsLocked()))
                                 .Select(x => new SelectionTransformer(x)));
            }

            // An array is reused as is, any other sequence is materialised, and null becomes an
            // empty array, so later loops never see null.
            _secondaryTargets = secondaryTargets as ITransformAdapter[] ?? secondaryTargets?.ToArray() ?? new ITransformAdapter[0];
            _secondaryOriginBounds = _secondaryTargets.Select(x => x.Bounds).ToArray();
            _secondaryOriginAngles = _secondaryTargets.Select(x => x.Rotation).ToArray();
            // Keys are elements from every adapter; ToDictionary throws on a repeated key, so each
            // element must belong to only one adapter.
            _originBoundsDictionary = new[] { _primaryTarget }.Union(_secondaryTargets)
                .SelectMany(x => x.Elements)
                .ToDictionary(x => x, x => x.Bounds);

            _primaryElements = _primaryTarget.Elements.ToArray();
            _secondarylElements = _secondaryTargets.SelectMany(x => x.Elements).ToArray();
            // Union drops elements present in both lists, so each element appears once in
            // _allElements.
            _allElements = _primaryElements.Union(_secondarylElements).ToArray();

            // With an outer transaction, none is opened here and _transaction stays null, so every
            // later ?. call on it is skipped.
            if (!isInOuterTransaction)
            {
                _transaction = _slide.GetUndoRedoProvider().BeginTransaction();
            }

            _operationBuilder = new TransformElementsOperation.Builder(_slide);
            // Source states are captured before any adapter moves, so the operation built at
            // completion holds the true before-state.
            _operationBuilder.RecordSource(_allElements);

            // One args object is shared by every step below, and CurrentBehavior is rewritten
            // between them.
            var args = new ManipulateStartRoutedEventArgs(_slide, _primaryElements)
            {
                PrimaryBehavior = behavior,
                CurrentBehavior = behavior,
                TransformingElements = _allElements,
                IsAbsoluteMatrix = true
            };

            // The actions are passed in this order: primary sensitive elements, primary adapter,
            // secondary elements, secondary adapters, slide event. The secondary adapters still
            // see CurrentBehavior Secondary, set by the step before them.
            PaintAggregateExceptionBuilder.DoActionsWithException(
                () => _primaryElements.EnumerateWithGroup().OfType<ITransformSensitive>().ForEachWithPaintException(
                         t => t.TransformStarted(args)),
                () => _primaryTarget.StartTransform(args),               
                () =>
                    {
                        args.CurrentBehavior = TransformBehavior.Secondary;
                        _secondarylElements.EnumerateWithGroup().OfType<ITransformSensitive>().ForEachWithPaintException(
                            t => t.TransformStarted(args));
                    },
                () => _secondaryTargets.ForEachWithPaintException(x => x.StartTransform(args)),
                () =>
                    {
                        // Reset so the slide-level event reports the primary behavior.
                        args.CurrentBehavior = args.PrimaryBehavior;
                        _slide.RaiseEvent(args);
                    });
        }

        /// <summary>
        /// Ends the gesture. Cancel restores geometry first, and listeners may also cancel through
        /// args.IsCancled. In the finally block the recording is discarded or turned into an undo
        /// operation, and all per-transform fields are cleared.
        /// </summary>
        internal void CompleteTransform(bool isCanceled, Transformer.CancelReason cancelResReason)
        {
            _slide.ResumeKeyEvents();
            if (_primaryTarget == null)
            {
                throw new InvalidOperationException("在 CompleteTransform 之前，必须先 StartTransform。");
            }

            // Restoring before notification lets listeners see the original geometry.
            if (isCanceled)
            {
                RestoreTransform();
            }

            var args = new ManipulateEndRoutedEventArgs(_slide, _primaryElements)
            {
                PrimaryBehavior = _behavior,
                CurrentBehavior = _behavior,
                IsCancled = isCanceled,
                CancelReason = cancelResReason,
                TransformingElements = _allElements,
                IsAbsoluteMatrix = true
            };

            try
            {
                PaintAggregateExceptionBuilder.DoActionsWithException(
                    () => _primaryElements.EnumerateWithGroup().OfType<ITransformSensitive>().ForEachWithPaintException(
                             t => t.TransformCompleted(args)),
                    () => { args.CurrentBehavior = TransformBehavior.Secondary; },
                    () => _secondarylElements.EnumerateWithGroup().OfType<ITransformSensitive>().ForEachWithPaintException(
                              t => t.TransformCompleted(args)),
                    () =>
                        {
                            // A listener may set IsCancled during TransformCompleted; geometry is
                            // then restored here even though the caller did not cancel.
                            if (!isCanceled && args.IsCancled)
                            {
                                RestoreTransform();
                            }
                        },
                    () =>
                        {
                            // Switched back because the previous steps left it at Secondary.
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
                        });                
            }
            finally
            {
                // The caller's isCanceled decides this branch; a listener-set cancel does not.
                if (isCanceled)
                {
                    _operationBuilder.CancelRecording();
                    _transaction?.Rollback();
                }
                else
                {
                    // No operation is inserted when nothing differs from the start snapshot or a
                    // listener set SuppressOperation.
                    if (HasAnyChanged && !args.SuppressOperation)
                    {
                        var operation = _operationBuilder.RecordTarget();
                        _slide.GetUndoRedoProvider().Insert(operation);
                    }
                }

                _transaction?.Commit();

                // After this, IsTransforming is false and the PerformTransform guards on
                // _primaryElements return early.
                _operationBuilder = null;
                _transaction?.Dispose();
                _transaction = null;
                _primaryTarget = null;

                _primaryElements = null;
                _secondaryTargets = null;
                _secondarylElements = null;
                _allElements = null;

                _originBoundsDictionary = null;
            }
        }

        /// <summary>
        /// 使用指定的界定框进行变形。
        /// </summary>
        /// <param name="targetBounds">目标界定框。</param>
        /// <param name="args">附加参数。</param>
        public void PerformTransform(Rect targetBounds, object[] args)
        {
            // Before StartTransform or after CompleteTransform this call does nothing.
            if (_primaryElements == null)
            {
                return;
            }

            _primaryTarget.PerformTransform(targetBounds, args);
            // The primary computes its desired bounds and applies them, then secondaries are
            // recomputed from their snapshots.
            _primaryTarget.Apply(_primaryTarget.DesiredBounds, _primaryTarget.DesiredRotation);
            PerformSecondaryTransform();
        }


        /// <summary>
        /// 使用指定的偏移量进行变形。
        /// </summary>
        /// <param name="movedOffset">移动的偏移量。</param>
        /// <param name="args">附加参数。</param>
        internal void PerformTransform(Vector movedOffset, object[] args)
        {
            if (_primaryElements == null)
            {
                return;
            }

            _primaryTarget.PerformTransform(movedOffset, args);
            // Total displacement from the start, not this call's step: an origin of (10,20) and a
            // desired location of (15,18) give (5,-2).
            var offsetCached = _primaryTarget.DesiredBounds.Location - _primaryOriginBounds.Location;
            // With no proxy, rounded values are applied live, secondaries follow and a
            // Manipulating event is raised. With a proxy, only its Offset changes and the elements
            // stay where they are.
            if (ProxyBehavior == TransformProxyBehavior.None)
            {
                _primaryTarget.Apply(_primaryTarget.DesiredBounds.ToRemote(), _primaryTarget.DesiredRotation.ToRemote());
                PerformSecondaryTransform();

                var args2 = new ManipulatingRoutedEventArgs(_slide, _primaryElements)
                {
                    PrimaryBehavior = _behavior,
                    CurrentBehavior = _behavior,
                    DesiredBounds = _primaryTarget.DesiredBounds.ToRemote(),
                    DesiredRotation = _primaryTarget.DesiredRotation.ToRemote(),
                    IsAbsoluteMatrix = true,
                    TransformMatrix = GetTransformMatrix(movedOffset)
                };

                args2.CurrentBehavior = args2.PrimaryBehavior;
                _slide.RaiseEvent(args2);
                return;
            }

            _transformProxy.Offset = offsetCached;
        }

        /// <summary>
        /// A default Matrix is the identity, so the result is a pure translation: an offset of
        /// (3,4) moves points by 3 and 4.
        /// </summary>
        private System.Windows.Media.Matrix GetTransformMatrix(Vector movedOffset)
        {
            return new Matrix
            {
                OffsetX = movedOffset.X,
                OffsetY = movedOffset.Y
            };
        }


        /// <summary>
        /// 使用指定的角度进行变形。
        /// </summary>
        /// <param name="rotatedAngle">旋转的角度。</param>
        /// <param name="args">附加参数。</param>
        internal void PerformTransform(double rotatedAngle, object[] args)
        {
            // The primary applies its rounded desired state, then secondaries follow by angle
            // delta when the behavior is Rotate.
            _primaryTarget.PerformTransform(rotatedAngle, args);
            _primaryTarget.Apply(_primaryTarget.DesiredBounds.ToRemote(), _primaryTarget.DesiredRotation.ToRemote());
            PerformSecondaryTransform();
        }

        /// <summary>
        /// Shared empty argument array passed to every secondary PerformTransform call.
        /// </summary>
        private static readonly object[] EmptyArgs = new object[0];

        /// <summary>
        /// With old equal to new, the mapping becomes a zero offset, a (0,0,1,1) ratio or a zero
        /// angle delta, which sends each secondary that passes FilterTransform back to its own
        /// snapshot.
        /// </summary>
        private void RestoreTransform()
        {
            // 强制恢复 TransformAdapter 的内部变形状态。
            _primaryTarget.Apply(_primaryOriginBounds, _primaryOriginAngle);
            PerformSecondaryTransform(_primaryOriginBounds, _primaryOriginBounds, _primaryOriginAngle, _primaryOriginAngle);
        }

        private void PerformSecondaryTransform()
        {
            // The mapping always starts from the start snapshot, so each call sets absolute
            // secondary positions instead of adding increments.
            PerformSecondaryTransform(_primaryOriginBounds, _primaryTarget.DesiredBounds.ToRemote(), _primaryOriginAngle, _primaryTarget.DesiredRotation.ToRemote());
        }

        /// <summary>
        /// Rotate maps angles, Translate maps the top-left offset, and every other behavior maps by
        /// proportional scaling.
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
        /// The secondary computes its state from the new bounds and keeps its own desired rotation.
        /// </summary>
        private void PerformSecondaryTransformForBounds(ITransformAdapter target, Rect oldBounds, Rect newBounds)
        {
            target.PerformTransform(newBounds, EmptyArgs);
            target.Apply(newBounds, target.DesiredRotation);
        }

        /// <summary>
        /// The secondary computes its state from the new angle and keeps its own desired bounds.
        /// </summary>
        private void PerformSecondaryTransformForRotation(ITransformAdapter target, double oldAngle, double newAngle)
        {
            target.PerformTransform(newAngle, EmptyArgs);
            target.Apply(target.DesiredBounds, newAngle);
        }

        /// <summary>
        /// An old top-left of (10,10) and a new one of (30,5) give an offset of (20,-5), so a
        /// secondary snapshot of (100,50,40,40) becomes (120,45,40,40).
        /// </summary>
        private void PerformSecondaryTranslation(Rect oldBounds, Rect newBounds, Action<ITransformAdapter, Rect, Rect> perform)
        {
            var offset = newBounds.TopLeft - oldBounds.TopLeft;
            _secondaryTargets.ForEach(
                (target, i) =>
                    {
                        if (!FilterTransform(target))
                        {
                            return;
                        }

                        var targetOldBounds = _secondaryOriginBounds[i];
                        var targetNewBounds = targetOldBounds;
                        targetNewBounds.Offset(offset);
                        perform(target, targetOldBounds, targetNewBounds);
                    });
        }

        private void PerformSecondaryScaling(Rect oldBounds, Rect newBounds, Action<ITransformAdapter, Rect, Rect> perform)
        {
            // The ratio is relative to the old primary size. Old (0,0,100,50) and new
            // (10,0,200,50) give (0.1,0,2,1), so a secondary at (100,100,20,10) becomes
            // (102,100,40,10): its shift is scaled by its own width and height.
            var boundsRatio = new Rect((newBounds.X - oldBounds.X) / oldBounds.Width,
                                       (newBounds.Y - oldBounds.Y) / oldBounds.Height,
                                       newBounds.Width / oldBounds.Width,
                                       newBounds.Height / oldBounds.Height);

            _secondaryTargets.ForEach(
                (target, i) =>
                    {
                        if (!FilterTransform(target))
                        {
                            return;
                        }

                        var targetOldBounds = _secondaryOriginBounds[i];

                        var targetNewBounds = new Rect(targetOldBounds.X + targetOldBounds.Width * boundsRatio.X,
                                                        targetOldBounds.Y + targetOldBounds.Height * boundsRatio.Y,
                                                        targetOldBounds.Width * boundsRatio.Width,
                                                        targetOldBounds.Height * boundsRatio.Height);
                        perform(target, targetOldBounds, targetNewBounds);
                    });
        }

        private void PerformSecondaryRotation(double oldAngle, double newAngle, Action<ITransformAdapter, double, double> perform)
        {
            // A primary going from 30 to 75 gives a delta of 45, so a secondary that started at 10
            // goes to 55.
            var angleDelta = newAngle - oldAngle;

            _secondaryTargets.ForEach(
                (target, i) =>
                    {
                        if (!FilterTransform(target))
                        {
                            return;
                        }

                        var targetOldAngle = _secondaryOriginAngles[i];
                        var targetNewAngle = targetOldAngle + angleDelta;
                        perform(target, targetOldAngle, targetNewAngle);
                    });
        }

        /// <summary>
        /// A secondary moves only if every one of its elements permits all flags of the current
        /// behavior; an adapter with no elements passes, and a rejected one stays where it is.
        /// </summary>
        private bool FilterTransform(ITransformAdapter target)
        {
            return target.Elements.All(e =>
                {
                    var ps = e.GetPermittedTransform();
                    return ps.HasFlag(_behavior.ToPermittedTransforms());
                });
        }
    }
}
