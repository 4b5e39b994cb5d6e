using System.Windows;
using Sytazo.Windows.TextEditorPlus.Document;

namespace Sytazo.Windows.TextEditorPlus.Render
{
    /// <summary>
    /// 字符的渲染模式
    /// </summary>
    internal enum DrawType
    {
        /// <summary>
        /// 字符
        /// </summary>
        TextChar,

        /// <summary>
        /// 下划线
        /// </summary>
        Underline,
    }

    /// <summary>
    /// 字符的渲染信息
    /// </summary>
    internal interface ICharVisual
    {
        /// <summary>
        /// 获取用于绘制字符的坐标的基准点
        /// </summary>
        Rect Bounds { get; set; }

        /// <summary>
        /// 字符流动方向
        /// </summary>
        CharFlowDirection Direction { get; }

        /// <summary>
        /// 应用的字符流动方向，在固定为某个方向时使用
        /// 比如输入框里面的字符一定是从左到右的
        /// </summary>
        FlowDirection ActualDirection { get; set; }
    }
}
