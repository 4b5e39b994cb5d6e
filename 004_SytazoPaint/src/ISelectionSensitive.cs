/*
 * Two parameterless calls, made when an element gains selection and when it loses it.
 */
namespace Sytazo.Paint
{
    /// <summary>
    /// 提供选中变化时所需要的回调方法
    /// </summary>
    public interface ISelectionSensitive
    {
        void Selected();
        void Unselected();
    }
}
