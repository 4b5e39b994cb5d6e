
/*
 * Abstract base for board filter settings that adds one IsEnabled switch, starting at true, on top
 * of the property-change notification inherited from BoardSettings.
 */
namespace Sytazo.Paint.Framework.Settings
{
    /// <summary>
    /// 用于控制<see cref="FilterProcessor"/>、<see cref="MultiSlideMagicFilterProcessor"/>的全局配置。
    /// 存储目录：<see cref="CoreConstants.FileFolderConstants.BoardSkin.Name"/>
    /// </summary>
    public abstract class BoardFilterSettings : BoardSettings
    {
        /// <summary>
        /// 是否开启。
        /// </summary>
        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _isEnabled = value;
                // Raised on every assignment, even when the new value equals the old one, so
                // listeners can receive repeated notifications.
                OnPropertyChanged(nameof(IsEnabled));
            }
        }

        #region Fields

        private bool _isEnabled = true;

        #endregion
    }
}
