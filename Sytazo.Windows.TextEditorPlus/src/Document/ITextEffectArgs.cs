using Sytazo.Windows.TextEditorPlus.Storage;

namespace Sytazo.Windows.TextEditorPlus.Document
{
    /// <summary>
    /// Clone must give an independent copy; ToSaveInfo gives the form used for storage.
    /// </summary>
    public interface ITextEffectArgs
    {
        /// <summary>
        /// 透明度
        /// </summary>
        double Opacity { get; set; }

        /// <summary>
        /// 获取优先级。
        /// </summary>
        int Priority { get; }

        /// <summary>
        /// 复制一份列表
        /// </summary>
        ITextEffectArgs Clone();

        /// <summary>
        /// 受保存的数据结构
        /// </summary>
        EffectSaveInfo ToSaveInfo();
    }
}
