using System.Windows;

namespace Sytazo.Paint.Remark
{
    /// <summary>
    /// 承载备注图标的控件（如表格单元格）。
    /// </summary>
    public interface IRemarkParentControl
    {
        /// <summary>
        /// 备注内容显示的位置（页面坐标）
        /// </summary>
        Point GetShowPoint();

        /// <summary>
        /// 备注图标出现或消失后，由父控件重新排版
        /// </summary>
        void OnRefresh();
    }
}
