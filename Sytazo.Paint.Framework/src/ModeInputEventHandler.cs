using System.Windows;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// <see cref="ModeInputEventArgs"/> 委托。
    /// </summary>
    /// <param name="sender">触发者。</param>
    /// <param name="e">事件参数。</param>
    public delegate void ModeInputEventHandler(object sender, ModeInputEventArgs e);
}
