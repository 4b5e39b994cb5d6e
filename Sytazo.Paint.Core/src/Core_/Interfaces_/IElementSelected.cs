using System.Windows;
using Sytazo.Paint;

namespace Sytazo.Paint.Core_.Interfaces_
{
    /// <summary>
    /// 检查图元是否被选中
    /// </summary>
    public interface IElementSelected
    {
        /// <summary>
        /// 验证图元是否被选中
        /// </summary>
        /// <param name="slidePoint">验证点坐标</param>
        /// <returns>true:选中;false:未选中</returns>
        bool IsElementSelected(SlidePoint slidePoint);
    }
}
