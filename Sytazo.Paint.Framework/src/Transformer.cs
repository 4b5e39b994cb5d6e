/*
 * Runs element transforms for one slide: GetTransformer attaches a single Transformer to each
 * slide on first request, and that instance hands the actual work to a CoTransformer. Each
 * StartTransform overload opens a performance transaction, wraps its target in an adapter and
 * starts the CoTransformer. The adapter is a SelectionTransformer for a selection operator, a
 * selected element or a set equal to the current selection, and an ElementsTransformer otherwise.
 * PerformTransform calls then sample UI delay and forward each step, and CompleteTransform ends
 * the transaction and finishes the CoTransformer. Static helpers turn a ManipulationDelta into new
 * bounds and rotation or into a matrix, and TransformHelper keeps a per-element minimum transform
 * size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Sytazo.Linq;
using Sytazo.Paint.Framework.SelectionBoxs;
using Sytazo.Paint.Performance;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Windows.Mathematics.Geometries;

namespace Sytazo.Paint.Framework {
    /// <summary>
    /// 图形控件变换服务 定义了 图形控件的变换事件。
    /// </summary>
    public class Transformer {
        #region TransformEvents

        /// <summary>
        /// 发生于操作进行前。
        /// </summary>
        public static readonly RoutedEvent TransformStartedEvent =
            EventManager.RegisterRoutedEvent(
                "TransformStartedEvent", RoutingStrategy.Bubble,
                typeof(TransformRoutedEventHandler), typeof(Transformer));

        /// <summary>
        /// 发生于操作附加后。
        /// </summary>
        public static readonly RoutedEvent TransformAppendedEvent =
            EventManager.RegisterRoutedEvent(
                "TransformAppendedEvent", RoutingStrategy.Bubble,
                typeof(TransformRoutedEventHandler), typeof(Transformer));

        /// <summary>
        /// 发生于操作进行中。
        /// </summary>
        public static readonly RoutedEvent TransformDeltaEvent =
            EventManager.RegisterRoutedEvent(
                "TransformDeltaEvent", RoutingStrategy.Bubble,
                typeof(TransformRoutedEventHandler), typeof(Transformer));

        /// <summary>
        /// 发生于操作完成时。
        /// </summary>
        public static readonly RoutedEvent TransformCompletedEvent =
            EventManager.RegisterRoutedEvent(
                "TransformCompletedEvent", RoutingStrategy.Bubble,
                typeof(TransformRoutedEventHandler), typeof(Transformer));

        #endregion

        #region TransformerProperties

        /// <summary>
        /// 标识 Sytazo.Paint.Framework.Transformer.Transformer 附加属性。
        /// </summary>
        private static readonly DependencyPropertyKey TransformerPropertyKey =
            DependencyProperty.RegisterAttachedReadOnly(
                "Transformer", typeof(Transformer), typeof(Transformer),
                new PropertyMetadata(default(Transformer)));

        /// <summary>
        /// 标识 Sytazo.Paint.Framework.Transformer.Transformer 附加属性。
        /// </summary>
        public static readonly DependencyProperty TransformerProperty =
            TransformerPropertyKey.DependencyProperty;

        #endregion

        /// <summary>
        /// 获取白板的变换服务。
        /// </summary>
        /// <param name="slide">
        /// 需要获取变换服务的白板。
        /// </param>
        /// <returns>
        /// 对应的 <see cref="Transformer"/>。
        /// </returns>
        [NotNull]
        public static Transformer GetTransformer([NotNull] Slide slide) {
            // Creates the slide's Transformer on first request and stores it through the private
            // key, so outside code can read the attached property but not replace it; later calls
            // return the stored instance.
            if (slide == null) {
                throw new ArgumentNullException("slide");
            }

            // 获取与当前白板的 Transformer
            var transformer = (Transformer)slide.GetValue(TransformerProperty);

            // 检查 Transformer 是否实例化
            if (transformer == null) {
                // Transformer 并未实例化，进行实例化
                transformer = new Transformer(slide);

                // 将实例化的 Transformer 附加到白板上
                slide.SetValue(TransformerPropertyKey, transformer);
            }

            return transformer;
        }

        private readonly Slide m_Slide;

        /// <summary>
        /// Holds the transform state and does the work; every Start, Perform and Complete call here
        /// ends up on it.
        /// </summary>
        private readonly CoTransformer m_CoTransformer;

        /// <summary>
        /// Fetched on first use without locking (LazyThreadSafetyMode.None), so the first access
        /// must not race across threads; the factory captures the slide.
        /// </summary>
        private readonly Lazy<IPerformanceCollector> m_PerformanceCollector;

        /// <summary>
        /// Set by each StartTransform, then ended and cleared by CompleteTransform.
        /// PerformTransform only samples it while it is non-null, and a new StartTransform
        /// overwrites whatever was stored.
        /// </summary>
        private IContinuousProgressPerformanceCollector m_PerformanceTransaction;

        /// <summary>
        /// Written only through the IsTransforming setter; nothing else in this class sets it.
        /// </summary>
        private bool m_IsTransforming;

        /// <summary>
        /// 构造 Sytazo.Paint.Framework.Transformations.Transformer。
        /// </summary>
        /// <param name="slide">
        /// 需要进行变换的白板。
        /// </param>
        private Transformer([NotNull] Slide slide) {
            if (slide == null) {
                throw new ArgumentNullException("slide");
            }

            m_Slide = slide;
            m_CoTransformer = new CoTransformer(slide);

            m_PerformanceCollector = new Lazy<IPerformanceCollector>(
                () => UIPerformance.GetPerformanceCollector(slide),
                LazyThreadSafetyMode.None);
        }

        /// <summary>
        /// 获取 UI 操作性能收集器。
        /// </summary>
        private IPerformanceCollector PerformanceCollector => m_PerformanceCollector.Value;

        /// <summary>
        /// 获取与设置 Sytazo.Paint.Framework.Transformer 的模拟操作行为。
        /// </summary>
        public TransformProxyBehavior ProxyBehavior {
            get => m_CoTransformer.ProxyBehavior;
            set => m_CoTransformer.ProxyBehavior = value;
        }

        /// <summary>
        /// 获取 Sytazo.Paint.Framework.Transformer 是否正在执行变换操作。
        /// </summary>
        public bool IsTransforming
        {
            // Reports true when either this flag or the CoTransformer is transforming, so setting
            // false cannot hide a running CoTransformer.
            get => m_IsTransforming || m_CoTransformer.IsTransforming;
            set => m_IsTransforming = value;
        }

        /// <summary>
        /// 开始变换。假定的操作类型为移动操作。
        /// </summary>
        /// <param name="element">
        /// 开始变换的元素。
        /// </param>
        /// <param name="behavior">
        /// 变换操作，默认为用户触发 <see cref="TransformBehavior.Manual"/>。
        /// </param>
        /// <param name="stepKind">
        /// 变换操作的步进类型（相对于绝对），默认情况下会使用相对类型步进。
        /// </param>
        /// <param name="isInOuterTransaction">
        /// 当前 <see cref="Transformer"/> 的事务是否已在 IXTransaction 中，默认为 false
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="element"/> 为 null。
        /// </exception>
        public void StartTransform(
            [NotNull]Element element, TransformBehavior behavior = TransformBehavior.Manual,
            TransformStepKind stepKind = TransformStepKind.RelativeToOrigin, bool isInOuterTransaction = false) {
            if (element == null) {
                throw new ArgumentNullException("element");
            }

            // The transaction opens before the adapter is built and the CoTransformer is started,
            // and it is tagged with the behavior name from FormatBehaviorForLog.
            m_PerformanceTransaction = PerformanceCollector.StartElementOperations(
                "Transform", FormatBehaviorForLog(behavior),
                new[] { element }, m_Slide);
            m_PerformanceTransaction.CollectUIDelay(DispatcherPriority.Background);

            // CreateAdapter turns a selected element into a transform of its containing selection
            // rather than of the element alone.
            m_CoTransformer.StartTransform(
                CreateAdapter(element), null, behavior, stepKind, isInOuterTransaction);
        }

        /// <summary>
        /// 开始变换。假定的操作类型为移动操作。
        /// </summary>
        /// <param name="selection">
        /// 开始变换的元素。
        /// </param>
        /// <param name="behavior">
        /// 变换操作，默认为用户触发 <see cref="TransformBehavior.Manual"/>。
        /// </param>
        /// <param name="stepKind">
        /// 步进类型，默认情况下会使用相对类型步进。
        /// </param>
        /// <param name="isInOuterTransaction">
        /// 当前 <see cref="Transformer"/> 的事务是否已在 IXTransaction 中，默认为 false
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="selection"/> 为 null。
        /// </exception>
        public void StartTransform(
            [NotNull]ISelectionOperator selection, TransformBehavior behavior = TransformBehavior.Manual,
            TransformStepKind stepKind = TransformStepKind.RelativeToOrigin, bool isInOuterTransaction = false) {
            if (selection == null) {
                throw new ArgumentNullException("selection");
            }

            m_PerformanceTransaction = PerformanceCollector.StartElementOperations(
                "Transform", FormatBehaviorForLog(behavior),
                selection.SelectedElements, m_Slide);
            m_PerformanceTransaction.CollectUIDelay(DispatcherPriority.Background);

            // The selection operator is wrapped directly, without checking whether it matches the
            // slide's current selection.
            m_CoTransformer.StartTransform(
                new SelectionTransformer(selection), null, behavior, stepKind, isInOuterTransaction);
        }

        /// <summary>
        /// 开始变换。假定的操作类型为移动操作。
        /// </summary>
        /// <param name="elements">
        /// 开始变换的元素。
        /// </param>
        /// <param name="behavior">
        /// 变换操作，默认为用户触发 <see cref="TransformBehavior.Manual"/>。
        /// </param>
        /// <param name="stepKind">
        /// 变换操作的步进类型（相对于绝对），默认情况下会使用相对类型步进。
        /// </param>
        /// <param name="isInOuterTransaction">
        /// 当前 <see cref="Transformer"/> 的事务是否已在 IXTransaction 中，默认为 false
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="elements"/> 为 null。
        /// </exception>
        public void StartTransform(
            [NotNull]IEnumerable<Element> elements, TransformBehavior behavior = TransformBehavior.Manual,
            TransformStepKind stepKind = TransformStepKind.RelativeToOrigin, bool isInOuterTransaction = false) {
            if (elements == null) {
                throw new ArgumentNullException("elements");
            }

            // Materialized once so that the performance call, SequenceEqual, First and the cast
            // below all see the same list; the cast to IList always succeeds because of this line.
            elements = elements as IList<Element> ?? elements.ToList();

            m_PerformanceTransaction = PerformanceCollector.StartElementOperations(
                "Transform", FormatBehaviorForLog(behavior), elements, m_Slide);
            m_PerformanceTransaction.CollectUIDelay(DispatcherPriority.Background);

            ITransformAdapter adapter;
            // SequenceEqual needs the same elements in the same order as the current selection, so
            // a reordered or partial set goes to ElementsTransformer. If both sequences are empty,
            // First throws InvalidOperationException.
            if (elements.SequenceEqual(m_Slide.GetSelectedElements())) {
                adapter = new SelectionTransformer(elements.First().GetContainingOperator());
            } else {
                adapter = new ElementsTransformer(m_Slide, (IList<Element>)elements);
            }

            m_CoTransformer.StartTransform(adapter, null, behavior, stepKind, isInOuterTransaction);
        }

        /// <summary>
        /// 完成变换。
        /// </summary>
        public void CompleteTransform(bool isCanceled = false, CancelReason cancelResReason = CancelReason.NormalOperate) {
            // The transaction is ended and cleared before the state check, so this runs even when
            // nothing is transforming.
            m_PerformanceTransaction?.End();
            m_PerformanceTransaction = null;

            // Without an active CoTransformer transform, the call only closes timing, so a
            // repeated Complete does nothing more; isCanceled and the reason reach the
            // CoTransformer only past this check.
            if (!m_CoTransformer.IsTransforming) {
                return;
            }

            m_CoTransformer.CompleteTransform(isCanceled, cancelResReason);
        }

        /// <summary>
        /// 设置变换属性，使变换生效。
        /// </summary>
        public void PerformTransform(Rect targetBounds, object[] args)
        {
            // Each PerformTransform overload samples UI delay on the open transaction, if any,
            // then forwards its arguments unchanged; without a prior StartTransform, only the
            // forward happens.
            m_PerformanceTransaction?.CollectUIDelay(DispatcherPriority.Background);
            m_CoTransformer.PerformTransform(targetBounds, args);
        }

        /// <summary>
        /// 设置变换属性，使变换生效。
        /// </summary>
        public void PerformTransform(Vector movedOffset, params object[] args) {
            m_PerformanceTransaction?.CollectUIDelay(DispatcherPriority.Background);
            m_CoTransformer.PerformTransform(movedOffset, args);
        }

        /// <summary>
        /// 设置变换属性，使变换生效。
        /// </summary>
        public void PerformTransform(double rotatedAngle, params object[] args) {
            m_PerformanceTransaction?.CollectUIDelay(DispatcherPriority.Background);
            m_CoTransformer.PerformTransform(rotatedAngle, args);
        }

        /// <summary>
        /// A selected element maps to the operator of the selection containing it; an unselected
        /// one becomes a one-element ElementsTransformer on this slide.
        /// </summary>
        internal ITransformAdapter CreateAdapter([NotNull] Element element) {
            if (element == null) {
                throw new ArgumentNullException("element");
            }

            // 获取所操作对象。
            if (element.GetIsSelected()) {
                return new SelectionTransformer(element.GetContainingOperator());
            }

            return new ElementsTransformer(m_Slide, new[] { element });
        }

        private string FormatBehaviorForLog(TransformBehavior behavior) {
            // None is logged as null rather than by its name.
            if (behavior == TransformBehavior.None) {
                return null;
            }

            // Relies on the enum declaring every side and corner handle between ScaleLeftCenter and
            // ScaleBottomLeft, so all of them are logged as "Scale".
            if (behavior >= TransformBehavior.ScaleLeftCenter && behavior <= TransformBehavior.ScaleBottomLeft) {
                return "Scale";
            }

            // Every behavior outside the scale range is logged by its enum name.
            return behavior.ToString();
        }

        /// <summary>
        /// Length of the scale vector (1, 1); dividing a scale vector's length by it gives a single
        /// uniform factor.
        /// </summary>
        private static readonly double SQRT2 = Math.Sqrt(2);

        /// <summary>
        /// Applies one manipulation step to axis-aligned bounds plus a separate rotation value. The
        /// bounds' center moves through the matrix, and the size is scaled uniformly around the new
        /// center. delta.Rotation is added to rotation without wrapping, so the Rect itself never
        /// rotates.
        /// </summary>
        public static void Transform(
            ref Rect bounds, ref double rotation, ManipulationDelta delta, Point manipulationCenter) {
            var center = bounds.Center();

            // Scale (1.5, 1.5) has length 1.5·√2, giving factor 1.5, while unequal scales such as
            // (2, 1) give √5/√2 ≈ 1.58. If one component is NaN, the other alone is used, and if
            // both are NaN, the factor falls back to 1.
            var len = delta.Scale.Length;
            if (double.IsNaN(delta.Scale.X)) {
                len = delta.Scale.Y * SQRT2;
            }

            if (double.IsNaN(delta.Scale.Y)) {
                len = delta.Scale.X * SQRT2;
            }

            // 和单位向量做差，得到缩放倍数
            var scale = len / SQRT2;

            if (double.IsNaN(scale)) {
                scale = 1;
            }

            // 以变换中心进行变换
            var matrix = new Matrix();
            // WPF Matrix methods append, so points are translated first and then rotated and
            // scaled about manipulationCenter.
            matrix.Translate(delta.Translation.X, delta.Translation.Y);
            matrix.RotateAt(delta.Rotation, manipulationCenter.X, manipulationCenter.Y);
            matrix.ScaleAt(scale, scale, manipulationCenter.X, manipulationCenter.Y);

            var newCenter = matrix.Transform(center);

            var newHalfSize = new Vector(bounds.Width * scale, bounds.Height * scale) / 2;
            rotation = rotation + delta.Rotation;
            // Example: bounds (0, 0, 100, 50), translation (10, 0), no rotation, scale 2 and
            // manipulation center (50, 25). The center (50, 25) goes to (60, 25) and then (70,
            // 25), and the half size becomes (100, 50), so the result spans (-30, -25) to (170,
            // 75).
            bounds = new Rect(newCenter - newHalfSize, newCenter + newHalfSize);
        }

        /// <summary>
        /// Builds the same matrix as Transform, with the same NaN handling for the scale factor,
        /// and returns it instead of applying it to bounds.
        /// </summary>
        public static Matrix GetTransformMatrix(ManipulationDelta delta, Point manipulationCenter) {
            var len = delta.Scale.Length;
            if (double.IsNaN(delta.Scale.X)) {
                len = delta.Scale.Y * SQRT2;
            }

            if (double.IsNaN(delta.Scale.Y)) {
                len = delta.Scale.X * SQRT2;
            }

            // 和单位向量做差，得到缩放倍数
            var scale = len / SQRT2;

            if (double.IsNaN(scale)) {
                scale = 1;
            }

            // 以变换中心进行变换
            var matrix = new Matrix();
            matrix.Translate(delta.Translation.X, delta.Translation.Y);
            matrix.RotateAt(delta.Rotation, manipulationCenter.X, manipulationCenter.Y);
            matrix.ScaleAt(scale, scale, manipulationCenter.X, manipulationCenter.Y);

            return matrix;
        }
    }

    /// <summary>
    /// Extension methods around the TransformMinimumSize attached property, which is registered
    /// with Element as owner and a default of 2 by 2; GetValidElementBounds grows rectangles up to
    /// that size.
    /// </summary>
    public static class TransformHelper {
        /// <summary>
        /// 变换所属性性。
        /// </summary>
        public static readonly DependencyProperty TransformMinimumSizeProperty =
            DependencyProperty.RegisterAttached(
                "TransformMinimumSize", typeof(Size), typeof(Element), new PropertyMetadata(new Size(2, 2)));

        /// <summary>
        /// Takes the smallest width and the smallest height separately in a single pass, so
        /// minimums (2, 5) and (4, 3) give (2, 3). An empty sequence throws ArgumentException only
        /// after the pass; otherwise the infinite starting values would be returned.
        /// </summary>
        public static Size GetTransformMinimumSize(this IEnumerable<Element> elements) {
            var minWidth = double.PositiveInfinity;
            var minHeight = double.PositiveInfinity;

            int count = 0;

            foreach (var element in elements) {
                ++count;

                var size = element.GetTransformMinimumSize();
                minWidth = Math.Min(size.Width, minWidth);
                minHeight = Math.Min(size.Height, minHeight);
            }

            if (count == 0) {
                throw new ArgumentException("变换的元素数量为0", "elements");
            }

            return new Size(minWidth, minHeight);
        }

        /// <summary>
        /// 修正指定的元素的变换矩形。使其大于元素的最小宽高。
        /// </summary>
        public static Rect GetValidElementBounds(this Element element, Rect bounds) {
            // Only grows a rectangle that is too small; a dimension already larger than the
            // minimum is kept.
            var minSize = element.GetTransformMinimumSize();

            var minWidth = minSize.Width;
            var minHeight = minSize.Height;

            // A NaN height or width fails the comparison and is replaced by the minimum.
            var height = bounds.Height > minHeight ? bounds.Height : minHeight;
            var width = bounds.Width > minWidth ? bounds.Width : minWidth;

            // 直接修改可能导致计算错位，因此需要通过中点修改。
            var center = bounds.Center();

            var x = center.X - width / 2;
            var y = center.Y - height / 2;

            // Clamping to the origin after centering can move the rectangle off its center. Bounds
            // (0, 0, 1, 1) with minimum (2, 2) center at (0.5, 0.5) and give x = y = -0.5, so they
            // end as (0, 0, 2, 2). Bounds (1, 1, 1, 1) give (0.5, 0.5, 2, 2) and keep their
            // center.
            if (x < 0) {
                x = 0;
            }

            if (y < 0) {
                y = 0;
            }

            return new Rect(x, y, width, height);
        }

        /// <summary>
        /// 获取变换的最小尺寸。
        /// </summary>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="element"/> 为 null。
        /// </exception>
        public static Size GetTransformMinimumSize(this Element element) {
            if (element == null) {
                throw new ArgumentNullException("element");
            }

            // Returns the 2 by 2 default unless a value has been set on this element.
            return (Size)element.GetValue(TransformMinimumSizeProperty);
        }

        /// <summary>
        /// 设置变换的最小尺寸。
        /// </summary>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="element"/> 为 null。
        /// </exception>
        public static void SetTransformMinimumSize(this Element element, Size value) {
            if (element == null) {
                throw new ArgumentNullException("element");
            }

            element.SetValue(TransformMinimumSizeProperty, value);
        }
    }
}
