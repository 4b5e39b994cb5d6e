using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace Sytazo.Paint
{
    /// <summary>
    /// 图形手势操作适配器
    /// </summary>
    public interface IElementManipulationAdapter
    {
        /// <summary>
        /// 事件容器
        /// </summary>
        IInputElement EventContainer { get; }

        /// <summary>
        /// 事件源
        /// </summary>
        object EventSender { get; }
        /// <summary>
        /// 目标图形集
        /// </summary>
        IList<Element> Targets { get; }
        /// <summary>
        /// 获取当前边界（获取元素时获取单个元素的实时边界，获取组时维护一个边界）
        /// </summary>
        Rect Bounds { get; }
        /// <summary>
        /// 获取当前旋转角度（获取元素时获取单个元素的实时边界，获取组时维护一个边界）
        /// </summary>
        double Rotation { get; }
        /// <summary>
        /// 将变换 apply 应用到所有目标，apply 的返回值是对数据的变换，和对渲染结果的变换（adorner渲染器对应的真实渲染器的变化量）。
        /// 内部会记录本次作用的变化数据产量，以便更新 Bounds 和 Rotation 属性
        /// </summary>
        /// <param name="apply">变换。返回值为数据实际作用的变化量，和渲染结果对应的变化量</param>
        void Apply(Func<Rect, double, Tuple<Rect, double>> apply, Func<PermittedTransforms, Tuple<ManipulationDelta, Point>> applyRender);

        /// <summary>
        /// 将角度变换应用到所有目标。
        /// </summary>
        /// <param name="align">角度变换规则</param>
        void AlignAngle(Action<double, Action<double>> align);

        /// <summary>
        /// 是否被选中，或者含有被选中的目标
        /// </summary>
        bool IsSelected { get; }
        /// <summary>
        /// 可进行的变化操作（目标当前允许的操作、操作是否会影响到自己）
        /// </summary>
        PermittedTransforms PermittedTransform { get; }
        /// <summary>
        /// 是否可以进行手势操作（目标可进行变化、存在会被影响到的目标）
        /// </summary>
        bool CanManipulate { get; }

        /// <summary>
        /// 开始变形
        /// </summary>
        /// <param name="args">变换附加信息</param>
        void NotifyStarted(TransformRoutedEventArgs args);
        /// <summary>
        /// 结束变形
        /// </summary>
        void NotifyCompleted();
        /// <summary>
        /// 手势操作是否已就绪
        /// </summary>
        bool IsManipulationEnabled { get; set; }

        event EventHandler<ManipulationStartingEventArgs> ManipulationStarting;
        event EventHandler<ManipulationStartedEventArgs> ManipulationStarted;
        event EventHandler<ManipulationInertiaStartingEventArgs> ManipulationInertiaStarting;
        event EventHandler<ManipulationBoundaryFeedbackEventArgs> ManipulationBoundaryFeedback;
        event EventHandler<ManipulationDeltaEventArgs> ManipulationDelta;
        event EventHandler<ManipulationCompletedEventArgs> ManipulationCompleted;
    }
}
