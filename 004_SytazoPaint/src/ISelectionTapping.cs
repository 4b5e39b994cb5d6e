/*
 * One call, handed the mode input arguments of each tap.
 */
namespace Sytazo.Paint
{
    /// <summary>
    /// 提供选择模式下点击事件接口
    /// </summary>
    public interface ISelectionTapping
    {
        void Tapped(ModeInputEventArgs e);
    }
}
