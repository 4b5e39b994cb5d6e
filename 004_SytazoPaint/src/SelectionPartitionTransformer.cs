/*
 * Serves as the shared base for selection transform handlers. StartTransform copies the slide,
 * elements, behavior and owner from the event args, sets up a lazy alignment engine, then calls
 * OnStarted. The offset and angle PerformTransform overloads forward to OnDelta, and
 * CompleteTransform calls OnCompleted before clearing that state. Subclasses override the hooks
 * and report results through DesiredBounds and DesiredRotation.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Sytazo.Paint
{
    internal class SelectionPartitionTransformer
    {
        /// <summary>
        /// 本次变换的幻灯片上下文
        /// </summary>
        protected Slide Slide { get; private set; }
        /// <summary>
        /// 本次变换的控制对象
        /// </summary>
        protected SelectionTransformer Owner { get; private set; }
        /// <summary>
        /// 本次变换的类型
        /// </summary>
        protected TransformBehavior Behavior { get; private set; }
        /// <summary>
        /// Recreated per transform, so the engine is looked up through owner.Owner only on the
        /// first use of Aligner; a missing engine falls back to AlignmentEngine.Empty.
        /// LazyThreadSafetyMode.None does no locking, so concurrent first reads are not guarded.
        /// </summary>
        private Lazy<AlignmentEngine> _alignerLazy;
        /// <summary>
        /// 本次变换的对齐引擎
        /// </summary>
        protected AlignmentEngine Aligner => _alignerLazy?.Value;
        /// <summary>
        /// 本次变换的所有选中对象
        /// </summary>
        protected Element[] TransformingElements { get; private set; }
        /// <summary>
        /// 本次变换最后应用在选中对象上的新区域
        /// </summary>
        protected internal Rect DesiredBounds { get; protected set; }
        /// <summary>
        /// 本次变换最后应用在选中对象上的新角度
        /// </summary>
        protected internal double DesiredRotation { get; protected set; }

        /// <summary>
        /// 开始一次变换
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="args"></param>
        internal void StartTransform(SelectionTransformer owner, TransformRoutedEventArgs args)
        {
            Owner = owner;
            Slide = args.Slide;
            TransformingElements = args.TransformingElements;
            Behavior = args.CurrentBehavior;

            _alignerLazy = new Lazy<AlignmentEngine>(
                () => AlignmentEngine.GetAlignmentEngine(owner.Owner) ?? AlignmentEngine.Empty,
                System.Threading.LazyThreadSafetyMode.None);

            OnStarted();
        }

        /// <summary>
        /// 完成一次变换
        /// </summary>
        internal void CompleteTransform(bool isCanceled)
        {
            // OnCompleted runs first so overrides can still reach Aligner, Slide and
            // TransformingElements; after the clear, Aligner returns null.
            OnCompleted();

            Slide = null;
            TransformingElements = null;
            Owner = null;
            _alignerLazy = null;
        }

        /// <summary>
        /// 以指定增益执行变换
        /// </summary>
        /// <param name="targetBounds"></param>
        /// <param name="args"></param>
        internal void PerformTransform(Rect targetBounds, object[] args)
        {
        }

        /// <summary>
        /// 以指定增益执行变换
        /// </summary>
        /// <param name="userOffset"></param>
        /// <param name="args"></param>
        internal void PerformTransform(Vector userOffset, object[] args)
        {
            OnDelta(userOffset, args);
        }

        /// <summary>
        /// 以指定增益执行变换
        /// </summary>
        /// <param name="userRotated"></param>
        /// <param name="args"></param>
        internal void PerformTransform(double userRotated, object[] args)
        {
            OnDelta(userRotated, args);
        }

        protected virtual void OnStarted()
        {
        }

        protected virtual void OnDelta(Vector userOffset, object[] args)
        {
        }

        protected virtual void OnDelta(double userRotated, object[] args)
        {
        }

        protected virtual void OnCompleted()
        {
        }


        /// <summary>
        /// These read Keyboard.Modifiers on each access, so every delta sees the keys held at that
        /// moment.
        /// </summary>
        protected static bool WithShift => Keyboard.Modifiers.HasFlag(ModifierKeys.Shift);
        protected static bool WithCtrl => Keyboard.Modifiers.HasFlag(ModifierKeys.Control);
        protected static bool WithAlt => Keyboard.Modifiers.HasFlag(ModifierKeys.Alt);
    }
}
