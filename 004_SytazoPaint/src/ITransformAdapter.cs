using System.Collections.Generic;
using System.Windows;

namespace Sytazo.Paint
{
    /// <summary>
    /// 适配器接口：使不同接口以一样的形式提供
    /// </summary>
    internal interface ITransformAdapter
    {
        /// <summary>
        /// 当前的变换适配器对应的所有元素
        /// </summary>
        IList<Element> Elements { get; }
        /// <summary>
        /// 获取变换的元素列表的包围盒子
        /// </summary>
        Rect Bounds { get; }
        /// <summary>
        /// 获取变换的元素列表的旋转角度
        /// </summary>
        double Rotation { get; }
        /// <summary>
        /// 获取变换期望的目标包围盒子
        /// </summary>
        Rect DesiredBounds { get; }
        /// <summary>
        /// 获取变换期望的目标旋转角度
        /// </summary>
        double DesiredRotation { get; }
        /// <summary>
        /// 开始变换（触发元素的已开始变换事件）
        /// </summary>
        /// <param name="args"></param>
        void StartTransform(TransformRoutedEventArgs args);
        /// <summary>
        /// 完成变换（触发元素变换的完成事件）
        /// </summary>
        /// <param name="args"></param>
        void CompleteTransform(TransformRoutedEventArgs args);
        /// <summary>
        /// 变换当前元素列表到一个目标包围盒子处（触发相应元素的变换委托事件）
        /// </summary>
        /// <param name="targetBounds"></param>
        /// <param name="args"></param>
        void PerformTransform(Rect targetBounds, object[] args);

        /// <summary>
        /// 平移当前元素列表到某个偏移处（触发相应元素的变换委托事件）
        /// </summary>
        /// <param name="movedOffset"></param>
        /// <param name="args"></param>
        void PerformTransform(Vector movedOffset, object[] args);
        /// <summary>
        /// 变换当前元素列表到目标角度（角度是指相对于变换时刻的绝对角度）（触发相应元素的变换委托事件）
        /// </summary>
        /// <param name="angle"></param>
        /// <param name="args"></param>
        void PerformTransform(double angle, object[] args);
        /// <summary>
        /// 将变换应用
        /// </summary>
        /// <param name="finalBounds"></param>
        /// <param name="finalRotation"></param>
        void Apply(Rect finalBounds, double finalRotation);
    }
}
