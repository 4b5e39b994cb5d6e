using Sytazo.ComponentModel;
using Sytazo.Diagnostics;
using Sytazo.Windows.Notifications;
using System;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 表示已释放的 <see cref="Mode"/> 的实例。
    /// </summary>
    /// <remarks>
    /// 此类的对象使用 <see cref="NoneMode"/> 的构造函数初始化。
    /// </remarks>
    public class DisposedMode : NoneMode
    {

    }

    /// <summary>
    /// 一个不与设备进行交互的 <see cref="Mode"/>。
    /// </summary>
    /// <remarks>
    /// <para>
    /// 如果获得 <see cref="ModeController.CurrentMode"/> 属性为 <c>null</c>，
    /// 则说明第一次构造 <see cref="ModeController"/>，
    /// 并且没有将 <see cref="NoneMode"/> 设置为默认 <see cref="Mode"/>。
    /// </para>
    /// <para>
    /// 在 <see cref="ModeController.CurrentMode"/> 为 <c>null</c> 时交互， 
    /// <see cref="ModeControllerOperationProxy.SetCurrentSlide"/> 亦不会生效。
    /// 如果应用程序未显式设置 <see cref="ModeController.CurrentMode"/>，请应用程序在初始化时设置。
    /// </para>
    /// </remarks>
    public class NoneMode : Mode, IModeSwitching
    {
        // 内部字段。不是一个属性。
        private bool _notifyOnced;

        /// <summary>
        /// 初始化 NoneMode 类的新实例。
        /// </summary>
        internal NoneMode()
        {
        }

        /// <summary>
        /// 从另一个模式切换上时触发。
        /// </summary>
        public void OnSwitchingFrom(ModeSwitchingArgs args)
        {
            // Tells the switcher not to unselect in the mode being left, so selection survives
            // switching to this idle mode.
            args.SuppressSourceModeUnselect = true;
        }

        /// <summary>
        /// 承接另一个模式时触发。
        /// </summary>
        public void OnSwitchingTo(ModeSwitchingArgs args)
        {
        }

        protected override void OnSwitchOn()
        {
            // Each switch-on resets the flag, so at most one notice is shown per activation.
            _notifyOnced = false;
        }

        protected override async void OnDeviceUp(ModeInputEventArgs e)
        {
            if (_notifyOnced)
                return;
            // The flag is set before the check and the await, so repeated input-up events while
            // the dialog is open do not stack dialogs. Release builds still consume the flag.
            _notifyOnced = true;
            if (!DebuggingProperties.IsDebug)
                return;
            await DialogService.Current.ShowAsync("当前 Mode=NoneMode，这是意料之内的吗？", "可能尚未初始化");
        }
    }
}
