namespace Sytazo.Windows.Notifications
{
    /// <summary>
    /// 是否模态弹窗
    /// </summary>
    public interface IModelDialog
    {
        /// <summary>
        /// 是否为模态弹窗
        /// </summary>
        bool IsModel { set; get; }
    }
}
