/*
 * Lets an element restyle its selection box when asked to refresh.
 */
namespace Sytazo.Paint
{
    public interface IRefreshSelectionBox
    {
        /// <summary>
        /// 若需要改变选择框样式，请实行此方法
        /// </summary>
        void OnRefresh();
    }
}
