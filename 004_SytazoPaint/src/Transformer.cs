/*
 * Gives each Slide one Transformer, created on first request and stored in a read-only attached
 * property, and forwards session work to a CoTransformer it owns. A selection operator gets a
 * SelectionTransformer as its adapter. An element or element list also gets one when it matches
 * the current selection, and otherwise gets an ElementsTransformer. PerformTransform calls pass
 * straight through, and CompleteTransform ends the session. The class also registers four bubbling
 * routed events and static helpers that turn a ManipulationDelta into a matrix or into new bounds
 * and rotation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Mathematics;

namespace Sytazo.Paint {
    /// <summary>
    ///     提供面向 Slide 对象的变换逻辑。
    /// </summary>
    public class Transformer {
        /// <summary>
        ///     定义变换开始事件，该路由事件使用冒泡策略发送
        /// </summary>
        public static readonly RoutedEvent TransformStartedEvent =
            EventManager.RegisterRoutedEvent("TransformStartedEvent", RoutingStrategy.Bubble, typeof(TransformRoutedEventHandler), typeof(Transformer));

        /// <summary>
        ///     定义变换追加事件，该路由事件使用冒泡策略发送
        /// </summary>
        public static readonly RoutedEvent TransformAppendedEvent =
            EventManager.RegisterRoutedEvent("TransformAppendedEvent", RoutingStrategy.Bubble, typeof(TransformRoutedEventHandler), typeof(Transformer));

        /// <summary>
        ///     定义变换过程事件，该路由事件使用冒泡策略发送
        /// </summary>
        public static readonly RoutedEvent TransformDeltaEvent =
            EventManager.RegisterRoutedEvent("TransformDeltaEvent", RoutingStrategy.Bubble, typeof(TransformRoutedEventHandler), typeof(Transformer));

        /// <summary>
        ///     定义变换完成事件，该路由事件使用冒泡策略发送
        /// </summary>
        public static readonly RoutedEvent TransformCompletedEvent =
            EventManager.RegisterRoutedEvent("TransformCompletedEvent", RoutingStrategy.Bubble, typeof(TransformRoutedEventHandler), typeof(Transformer));

        /// <summary>
        /// The key stays private, so only GetTransformer can attach an instance; other code can
        /// only read TransformerProperty.
        /// </summary>
        private static readonly DependencyPropertyKey TransformerPropertyKey =
            DependencyProperty.RegisterAttachedReadOnly("Transformer", typeof(Transformer), typeof(Transformer), new PropertyMetadata(null));

        public static readonly DependencyProperty TransformerProperty = TransformerPropertyKey.DependencyProperty;

        /// <summary>
        /// The first call on a slide creates and attaches the instance, and later calls return that
        /// same object.
        /// </summary>
        public static Transformer GetTransformer([NotNull] Slide slide) {
            if (slide == null) throw new ArgumentNullException(nameof(slide));
            var transformer = (Transformer)slide.GetValue(TransformerProperty);
            if(transformer == null) {
                transformer = new Transformer(slide);
                slide.SetValue(TransformerPropertyKey, transformer);
            }
            return transformer;
        }

        #region Instance

        private readonly Slide          _slide;
        private readonly CoTransformer  _cotransformer;
        private          bool           _isTransforming;
        /// <summary>
        /// This is the length of the unit scale vector (1, 1); dividing a scale vector's length by
        /// it turns the vector into one uniform zoom factor.
        /// </summary>
        private static readonly double Sqrt2 = Math.Sqrt(2);      

        private Transformer([NotNull] Slide slide) {
            if (slide == null) throw new ArgumentNullException(nameof(slide));
            this._slide         = slide;
            this._cotransformer = new CoTransformer(slide);
        }
         
        public TransformProxyBehavior ProxyBehavior {
            get { return this._cotransformer.ProxyBehavior; }
            set { this._cotransformer.ProxyBehavior = value; }
        }

        /// <summary>
        /// True while either this flag or the CoTransformer reports a session.
        /// </summary>
        public bool IsTransforming {
            get { return this._isTransforming || this._cotransformer.IsTransforming; }
            internal set { this._isTransforming = value; }
        }

        public void StartTransform([NotNull] Element element, TransformBehavior behavior = TransformBehavior.Manual,
                                   TransformStepKind stepKind = TransformStepKind.RelativeToOrigin, bool isInOuterTransaction = false) {
            if (element == null) throw new ArgumentNullException(nameof(element));
            this._cotransformer.StartTransform(this.CreateAdapter(element), null, behavior, stepKind, isInOuterTransaction);
        }

        public void StartTransform([NotNull] ISelectionOperator selection, TransformBehavior behavior = TransformBehavior.Manual,
                                   TransformStepKind stepKind = TransformStepKind.RelativeToOrigin, bool isInOuterTransaction = false) {
            if (selection == null) throw new ArgumentNullException(nameof(selection));
            this._cotransformer.StartTransform(new SelectionTransformer(selection), null, behavior, stepKind, isInOuterTransaction);
        }

        public void StartTransform([NotNull] IEnumerable<Element> elements, TransformBehavior behavior = TransformBehavior.Manual,
                                   TransformStepKind stepKind = TransformStepKind.RelativeToOrigin, bool isInOuterTransaction = false) {
            // The sequence is materialised once so SequenceEqual and First do not enumerate it
            // twice. SequenceEqual is order-sensitive, so the selected elements in a different
            // order get an ElementsTransformer.
            if (elements == null) throw new ArgumentNullException(nameof(elements));
            elements = elements as Element[] ?? elements.ToArray();
            this._cotransformer.StartTransform(
                                               elements.SequenceEqual(this._slide.SelectedElements())
                                                   ? new SelectionTransformer(elements.First().GetContainingOperator())
                                                   : (ITransformAdapter)new ElementsTransformer(this._slide, elements as IList<Element> ?? elements.ToArray()),
                                               null, behavior, stepKind, isInOuterTransaction);
        }

        /// <summary>
        /// Without an active session, this returns quietly instead of forwarding.
        /// </summary>
        public void CompleteTransform(bool isCanceled = false, CancelReason cancelResReason = CancelReason.NormalOperate) {
            if (!this._cotransformer.IsTransforming) return;
            this._cotransformer.CompleteTransform(isCanceled, cancelResReason);
        }

        public void PerformTransform(Rect targetBounds, object[] args) {
            this._cotransformer.PerformTransform(targetBounds, args);
        }

        public void PerformTransform(Vector movedOffset, params object[] args) {
            this._cotransformer.PerformTransform(movedOffset, args);
        }

        public void PerformTransform(double rotatedAngle, params object[] args) {
            this._cotransformer.PerformTransform(rotatedAngle, args);
        }

        /// <summary>
        /// A selected element is transformed through its containing operator, which covers every
        /// element that operator has selected, not just this one.
        /// </summary>
        internal ITransformAdapter CreateAdapter(Element element) {
            return element.GetIsSelected() ? (ITransformAdapter)new SelectionTransformer(element.GetContainingOperator()) : new ElementsTransformer(this._slide, new Element[] { element });
        }

        #endregion

        #region Auxiliary

        /// <summary>
        /// Passed to CompleteTransform, where NormalOperate is the default.
        /// </summary>
        public enum CancelReason {
            NormalOperate,
            Conflict
        }

        /// <summary>
        /// Only the bounds centre goes through the matrix; width and height are multiplied by zoom,
        /// the box stays unrotated, and the angle accumulates in rotation. For example, bounds (0,
        /// 0, 100, 50) rotated 90 about (0, 0) at zoom 1 move their centre from (50, 25) to (-25,
        /// 50), giving (-75, 25, 100, 50) and rotation + 90.
        /// </summary>
        public static void Transform(ref Rect bounds, ref double rotation, ManipulationDelta delta, Point manipulationCenter) {
            var center = bounds.Center();
            // Zoom comes from the scale vector: (2, 2) has length 2√2 and gives zoom 2, while (2,
            // 1) gives √5/√2 ≈ 1.58. A NaN component is replaced by the other axis times √2, so
            // zoom equals that axis; if both are NaN, zoom falls back to 1.
            var scale = delta.Scale.Length;
            if (double.IsNaN(delta.Scale.X))
            {
                scale = delta.Scale.Y * Sqrt2;
            }
            if (double.IsNaN(delta.Scale.Y))
            {
                scale = delta.Scale.X * Sqrt2;
            }
            var zoom = scale / Sqrt2;
            if (double.IsNaN(zoom))
            {
                zoom = 1;
            }
            // The translation is applied first, and the translated point is then rotated and
            // scaled about the manipulation centre.
            var matrix = new Matrix();
            matrix.Translate(delta.Translation.X, delta.Translation.Y);
            matrix.RotateAt(delta.Rotation, manipulationCenter.X, manipulationCenter.Y);
            matrix.ScaleAt(zoom, zoom, manipulationCenter.X, manipulationCenter.Y);
            var newCenter = matrix.Transform(center);
            var halfSize = new Vector(bounds.Width * zoom, bounds.Height * zoom) / 2;
            rotation = rotation + delta.Rotation;
            bounds   = new Rect(newCenter - halfSize, newCenter + halfSize);
        }


        

        /// <summary>
        /// Builds the same matrix as Transform, with the same zoom rules, and returns it instead of
        /// applying it to bounds.
        /// </summary>
        public static Matrix GetTransformMatrix(ManipulationDelta delta, Point manipulationCenter)
        {
            var scale = delta.Scale.Length;
            if (double.IsNaN(delta.Scale.X))
            {
                scale = delta.Scale.Y * Sqrt2;
            }
            if (double.IsNaN(delta.Scale.Y))
            {
                scale = delta.Scale.X * Sqrt2;
            }
            var zoom = scale / Sqrt2;
            if (double.IsNaN(zoom))
            {
                zoom = 1;
            }
            var matrix = new Matrix();
            matrix.Translate(delta.Translation.X, delta.Translation.Y);
            matrix.RotateAt(delta.Rotation, manipulationCenter.X, manipulationCenter.Y);
            matrix.ScaleAt(zoom, zoom, manipulationCenter.X, manipulationCenter.Y);

            return matrix;
        }
        #endregion
    }
}
