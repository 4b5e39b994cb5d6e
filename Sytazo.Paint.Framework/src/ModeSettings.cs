/*
 * Holds two per-mode switches, touch-cursor visibility and whether elements accept interaction,
 * both true unless a constructor or setter changes them.
 */
namespace Sytazo.Paint.Framework
{
    public class ModeSettings
    {
        private bool isTouchCursorVisible = true;

        private bool isElementInteractionEnabled = true;

        #region 构造函数
        /// <summary>
        /// A plain new ModeSettings() call binds here rather than to the optional-parameter
        /// overload, and still gets true for both flags from the field initializers.
        /// </summary>
        public ModeSettings()
        {

        }

        public ModeSettings(bool isTouchCursorVisible = true, bool isElementInteractionEnabled = true)
        {
            this.IsTouchCursorVisible = isTouchCursorVisible;
            this.IsElementInteractionEnabled = isElementInteractionEnabled;
        }

        #endregion


        /// <summary>
        /// 触控指示灯是否显示，针对整块屏控制
        /// </summary>
        public bool IsTouchCursorVisible
        {
            get
            {
                return isTouchCursorVisible;
            }
            set
            {
                isTouchCursorVisible = value;
            }
        }


        /// <summary>
        /// 是否允许模式中的Element可交互。eg: 笔模式中，所有Element暂停交互
        /// </summary>
        [System.ComponentModel.DefaultValue(true)]
        public bool IsElementInteractionEnabled
        {
            // The DefaultValue attribute does not assign anything; the true starting value comes
            // from the field initializer.
            get
            {
                return isElementInteractionEnabled;
            }
            set
            {
                isElementInteractionEnabled = value;
            }
        }

    }
}
