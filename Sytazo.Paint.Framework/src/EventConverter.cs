/*
 * Base class for event converters. Constructing one registers it with the given InputProcessor.
 * The explicit IEventConverter methods forward each input and switch call to a protected virtual
 * hook, and each hook does nothing unless it is overridden.
 */
using System.Windows;
using Sytazo.Windows.Input;


namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// <see cref="IEventConverter"/> 的基本实现。
    /// </summary>
    public abstract class EventConverter : IEventConverter
    {
        /// <inheritdoc/>
        public Slide CurrentSlide { get; set; }

        protected EventConverter(InputProcessor inputProcessor)
        {
            // Registration runs in the base constructor, before the derived constructor body, so
            // the processor holds the instance before the subclass has set up its own fields.
            inputProcessor.AddEventConverter(this);
        }

        void IEventConverter.InputStarting(ModeInputEventArgs e)
        {
            OnInputStarting(e);
        }

        void IEventConverter.InputCompleted(ModeInputEventArgs e)
        {
            OnInputCompleted(e);
        }

        void IEventConverter.DeviceDown(ModeInputEventArgs e)
        {
            OnDeviceDown(e);
        }

        void IEventConverter.DeviceMove(ModeInputEventArgs e)
        {
            OnDeviceMove(e);
        }

        void IEventConverter.DeviceUp(ModeInputEventArgs e)
        {
            OnDeviceUp(e);
        }

        /// <summary>
        /// SwitchOn and SwitchOff only forward the call; CurrentSlide is set from outside and is
        /// not read here.
        /// </summary>
        void IEventConverter.SwitchOn() => OnSwitchOn();

        void IEventConverter.SwitchOff()
        {
            OnSwitchOff();
        }

        /// <summary>
        /// 输入设备输入动作开始。
        /// </summary>
        protected virtual void OnInputStarting(ModeInputEventArgs e)
        {
        }

        /// <summary>
        /// 输入设备输入动作完成。
        /// </summary>
        protected virtual void OnInputCompleted(ModeInputEventArgs e)
        {
        }

        protected virtual void OnDeviceDown(ModeInputEventArgs e)
        {
        }

        protected virtual void OnDeviceMove(ModeInputEventArgs e)
        {
        }

        protected virtual void OnDeviceUp(ModeInputEventArgs e)
        {
        }

        protected virtual void OnSwitchOn() { }

        protected virtual void OnSwitchOff() { }
    }
}
