using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint {
    /// <summary>
    ///     表示所有变换路由事件的基础类型。
    /// </summary>
    public class TransformRoutedEventArgs : RoutedEventArgs {
        /// <summary>
        ///     获取变换对象所属的 Slide 对象
        /// </summary>
        public Slide Slide { get; }

        /// <summary>
        ///     获取当前实际被变换的元素
        /// </summary>
        public Element[] TransformingElements { get; internal set; }

        /// <summary>
        ///     获取发起变换的元素
        /// </summary>
        public Element[] PrimaryElements { get; internal set; }

        /// <summary>
        ///     获取发起变换的行为
        /// </summary>
        public TransformBehavior PrimaryBehavior { get; internal set; }

        /// <summary>
        ///     获取当前变换的行为
        /// </summary>
        public TransformBehavior CurrentBehavior { get; internal set; }

        /// <summary>
        ///     获取或设置当前变换是否已经被取消。默认是 false。如果在变换期间将此属性设为 true，则取消当前变换。
        /// </summary>
        public bool IsCancled { get; set; }

        /// <summary>
        ///     获取或设置取消原因
        /// </summary>
        public Transformer.CancelReason CancelReason { get; set; }

        /// <summary>
        ///     获取或设置是否取消变换提交。
        /// </summary>
        public bool SuppressOperation { get; set; }

        /// <summary>
        ///     创建变换路由事件的 <see cref="TransformRoutedEventArgs" /> 对象。
        /// </summary>
        /// <param name="routedEvent"> 路由事件类型 </param>
        /// <param name="slide"> 所属的 Slide 对象 </param>
        /// <param name="elements"> 要变换的元素 </param>
        public TransformRoutedEventArgs(RoutedEvent routedEvent, Slide slide, IEnumerable<Element> elements)
            : this(routedEvent, slide, elements, TransformBehavior.Manual, TransformBehavior.Manual) { }

        /// <summary>
        ///     创建变换路由事件的 <see cref="TransformRoutedEventArgs" /> 对象。
        /// </summary>
        /// <param name="routedEvent"> 路由事件类型 </param>
        /// <param name="slide"> 所属的 Slide 对象 </param>
        /// <param name="elements"> 要变换的元素 </param>
        /// <param name="primaryBehavior"> 发起变换的变换行为。 </param>
        /// <param name="currentBehavior"> 当前变换的变换行为。 </param>
        public TransformRoutedEventArgs(RoutedEvent routedEvent, Slide slide, IEnumerable<Element> elements, TransformBehavior primaryBehavior, TransformBehavior currentBehavior)
            : base(routedEvent) {
            this.Slide = slide;
            this.TransformingElements = elements as Element[] ?? elements.ToArray();
            this.PrimaryElements      = this.TransformingElements;
            this.PrimaryBehavior      = primaryBehavior;
            this.CurrentBehavior      = currentBehavior;
        }
    }

    /// <summary>
    ///     变换的 <see cref="RoutedEventArgs" /> 事件数据。
    /// </summary>
    public abstract class ApplyingTransformRoutedEventArgs : TransformRoutedEventArgs {
        /// <summary>
        ///     获取或设置变换时元素的偏移位置的底片原点的横坐标。
        /// </summary>
        public int OriginX;

        /// <summary>
        ///     获取或设置变换时元素的旋转角度的偏移位置的底片原点的纵坐标。
        /// </summary>
        public int OriginY;

        /// <summary>
        ///     获取或设置实际变换后的元素矩形尺寸。
        /// </summary>
        public Rect DesiredBounds;

        /// <summary>
        ///     获取或设置实际变换后的元素旋转角度。
        /// </summary>
        public double DesiredRotation;

        /// <summary>
        ///     构造 <see cref="ApplyingTransformRoutedEventArgs" /> 对象。
        /// </summary>
        /// <param name="routedEvent"> 路由事件 </param>
        /// <param name="slide"> 当前的 Slide 对象 </param>
        /// <param name="elements"> 需要变换的元素 </param>
        /// <param name="primaryBehavior"> 发起变换的变换行为。 </param>
        /// <param name="currentBehavior"> 当前变换的变换行为。 </param>
        protected ApplyingTransformRoutedEventArgs(RoutedEvent routedEvent, Slide slide, IEnumerable<Element> elements, TransformBehavior primaryBehavior,
                                                   TransformBehavior currentBehavior)
            : base(routedEvent, slide, elements, primaryBehavior, currentBehavior) { }
    }

    /// <summary>
    ///     变换的 <see cref="RoutedEventArgs" /> 事件数据。
    /// </summary>
    public abstract class ManipulateTransformRoutedEventArgs : ApplyingTransformRoutedEventArgs {
        /// <summary>
        /// 获取或设置当前变换矩阵。
        /// </summary>
        public Matrix TransformMatrix { get; set; }

        /// <summary>
        /// 获取所有参与本次变换的元素 Id。
        /// </summary>
        public IEnumerable<string> ElementIds { get; }
        /// <summary>  
        ///     获取或设置是否是一个绝对矩阵。
        /// </summary>
        [Obsolete("请改用 IsAbsoluteMatrix 属性。", true)]
        public bool isAbsoluteMatrix {
            get { return this.IsAbsoluteMatrix; }
            set { this.IsAbsoluteMatrix = value; }
        }

        public bool IsAbsoluteMatrix { get; set; } = true;

        /// <summary>
        ///     构造 <see cref="ManipulateTransformRoutedEventArgs" /> 对象。
        /// </summary>
        /// <param name="routedEvent"> 路由事件 </param>
        /// <param name="slide"> 当前的 Slide 对象 </param>
        /// <param name="elements"> 与本次变换相关的元素 </param>
        protected ManipulateTransformRoutedEventArgs(RoutedEvent routedEvent, Slide slide, IEnumerable<Element> elements)
            : base(routedEvent, slide, elements, TransformBehavior.Manipulate, TransformBehavior.Manipulate) {
            ElementIds = elements.Select(x => x.Id);
        }

        public Vector BoardDeltaOffset { get; set; }

        public double BoardDeltaScale { get; set; }
    }

    /// <summary>
    ///     变换开始的统一数据类型。
    /// </summary>
    public class ManipulateStartRoutedEventArgs : ManipulateTransformRoutedEventArgs {
        public ManipulateStartRoutedEventArgs(Slide slide, IEnumerable<Element> elements) : base(Transformer.TransformStartedEvent, slide, elements) { }
    }

    /// <summary>
    ///     变换过程的统一数据类型。
    /// </summary>
    public class ManipulatingRoutedEventArgs : ManipulateTransformRoutedEventArgs {
        public ManipulatingRoutedEventArgs(Slide slide, IEnumerable<Element> elements) : base(Transformer.TransformDeltaEvent, slide, elements) { }
    }

    /// <summary>
    ///     变换结束的统一数据类型。
    /// </summary>
    public class ManipulateEndRoutedEventArgs : ManipulateTransformRoutedEventArgs {
        public ManipulateEndRoutedEventArgs(Slide slide, IEnumerable<Element> elements) : base(Transformer.TransformCompletedEvent, slide, elements) { }
    }
}
