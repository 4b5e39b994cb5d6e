using System.Collections.Generic;
using System.Windows;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 变换处理程序，作为被变换元素集和它之间的中介，更方便的变换。
    /// </summary>
    public interface ITransformAdapter
    {
        /// <summary>
        /// 被变换的元素集
        /// </summary>
        IList<Element> Elements { get; }

        /// <summary>
        /// 被变换的范围
        /// </summary>
        Rect Bounds { get; }

        /// <summary>
        /// 被变换的旋转量
        /// </summary>
        double Rotation { get; }

        /// <summary>
        /// 被变换的目标范围
        /// </summary>
        Rect DesiredBounds { get; }

        /// <summary>
        /// 被变换的目标方向
        /// </summary>
        double DesiredRotation { get; }

        /// <summary>
        /// 开始变换。
        /// </summary>
        void StartTransform(TransformRoutedEventArgs args);

        /// <summary>
        /// 结束变换。
        /// </summary>
        void CompleteTransform(TransformRoutedEventArgs args);

        /// <summary>
        /// 设置变换的目标范围。
        /// </summary>
        /// <param name="targetBounds"> 目标范围 </param>
        /// <param name="args">传进来的变换的附加参数</param>
        void PerformTransform(Rect targetBounds, object[]? args);

        /// <summary>
        /// 设置变换的位移。
        /// </summary>
        /// <param name="movedOffset">位移</param>
        /// <param name="args">传进来的变换的附加参数</param>
        void PerformTransform(Vector movedOffset, object[]? args);

        /// <summary>
        /// 设置变换的旋转角度
        /// </summary>
        /// <param name="angle"> 新的旋转角度 </param>
        /// <param name="args">传进来的变换的附加参数</param>
        void PerformTransform(double angle, object[]? args);

        /// <summary>
        /// 最后实现真正的变换操作。
        /// </summary>
        /// <param name="finalBounds">最终的范围</param>
        void Apply(Rect finalBounds, double finalRotation);
    }
}
