using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;

namespace Sytazo.Paint.Inks.Visual_
{
    /// <summary>
    /// 笔迹笔尖可视元素
    /// </summary>
    public interface IStrokeTipVisual
    {
        /// <summary> 重图 </summary>
        /// <param name="stylusPoints"> 笔迹点集合 </param>
        void Redraw(StylusPointCollection stylusPoints);
    }
}
