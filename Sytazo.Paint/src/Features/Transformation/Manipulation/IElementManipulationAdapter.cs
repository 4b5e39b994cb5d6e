/*
 * Declares a contract that mirrors the WPF manipulation events for a list of Element targets, and
 * exposes their Rect bounds and a rotation angle. Besides selection and permission flags, it
 * accepts callbacks through Apply and AlignAngle to write geometry back, and offers NotifyStarted
 * and NotifyCompleted for reporting.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features.Transformation.Manipulation
{
    public interface IElementManipulationAdapter
    {
        /// <summary>
        /// 获取一个值，该值表示是否启用操作。 如果接收来自操作的事件将为 true；否则为 false。
        /// </summary>
        bool IsManipulationEnabled { get; set; }

        /// <summary>
        /// 当元素亦或是附加元素即将开始进行直接操作时发生
        /// </summary>
        event EventHandler<ManipulationStartingEventArgs> ManipulationStarting;

        /// <summary>
        /// 当操作处理器确定设备已开始操作时发生
        /// </summary>
        event EventHandler<ManipulationStartedEventArgs> ManipulationStarted;

        /// <summary>
        /// 在惯性移动开始之前发生
        /// </summary>
        event EventHandler<ManipulationInertiaStartingEventArgs> ManipulationInertiaStarting;

        /// <summary>
        /// 当操作与操作容器边缘接触时发生
        /// </summary>
        event EventHandler<ManipulationBoundaryFeedbackEventArgs> ManipulationBoundaryFeedback;

        /// <summary>
        /// 指示用户的手指、笔或鼠标指针改变了位置 也就是当输入设备改变了输入点位置时发生
        /// </summary>
        event EventHandler<ManipulationDeltaEventArgs> ManipulationDelta;

        /// <summary>
        /// 当操作在操作容器中结束时发生
        /// </summary>
        event EventHandler<ManipulationCompletedEventArgs> ManipulationCompleted;

        IInputElement EventContainer { get;}
        
        object EventSender { get; }

        IReadOnlyList<Element> Targets { get; }

        Rect Bounds { get; }

        double Rotation { get; }

        /// <summary>
        /// The first callback maps a Rect and an angle to a replacement pair; the second maps the
        /// permitted transforms to a ManipulationDelta and a Point.
        /// </summary>
        void Apply(
            Func<Rect, double, Tuple<Rect, double>> apply,
            Func<PermittedTransforms, Tuple<ManipulationDelta, Point>> applyRender);


        /// <summary>
        /// The callback receives an angle and an Action&lt;double&gt; through which it hands a
        /// value back.
        /// </summary>
        void AlignAngle(Action<double, Action<double>> align);

        bool IsSelected { get; }

        PermittedTransforms PermittedTransform { get; }

        bool CanManipulate { get; }

        bool CanClone { get; }


        /// <summary>
        /// Takes routed transform arguments, whereas NotifyCompleted takes none.
        /// </summary>
        void NotifyStarted(TransformRoutedEventArgs args);

        void NotifyCompleted();
    }
}
