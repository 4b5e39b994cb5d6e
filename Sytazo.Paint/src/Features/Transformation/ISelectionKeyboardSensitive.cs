using System.Windows.Input;

namespace Sytazo.Paint.Features.Transformation
{
    /// <summary>
    /// 提供了对SelectionAdorner的键盘事件的回调
    /// </summary>
    public interface ISelectionKeyboardSensitive
    {
        /// <summary>
        /// 按键按下时触发，该事件是冒泡事件，如果子元素已标记该事件为已处理，则在父元素上将不会触发该事件
        /// </summary>
        /// <param name="e">键盘事件参数</param>
        void OnKeyPress(KeyEventArgs e);

        /// <summary>
        /// 按键按下前触发，该事件是隧道事件，非常早的触发该事件
        /// </summary>
        /// <param name="e">键盘事件参数</param>
        void OnPreviewKeyPress(KeyEventArgs e);

        /// <summary>
        /// 按键弹起时触发，该事件是冒泡事件，如果子元素已标记该事件为已处理，则在父元素上将不会触发该事件
        /// </summary>
        /// <param name="e">键盘事件参数</param>
        void OnKeyRelease(KeyEventArgs e);

        /// <summary>
        /// 按键弹起前触发，该事件是隧道事件，非常早的触发该事件
        /// </summary>
        /// <param name="e">键盘事件参数</param>
        void OnPreviewKeyRelease(KeyEventArgs e);
    }
}
