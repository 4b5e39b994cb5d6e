/*
 * Turns the events of a DeviceInputSource attached to a UI element into the mode input events of
 * ModeInputSource. OnAttached builds a new device source for the element and hands it the down,
 * move and up handlers. It also subscribes to the device source's starting and hover events. Each
 * device event is converted with ModeInputEventArgs.FromDeviceInput and raised again. Container is
 * copied to the device source when attaching, again when input starts, and again on each hover, so
 * later changes reach it.
 */
using System.Windows;
using System.ComponentModel;
using Sytazo.Diagnostics;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Windows.Input;
namespace Sytazo.Paint.Framework
{
	/// <summary>
	/// 基于线程的模式输入源。
	/// </summary>
	public sealed class DeviceModeInputSource : ModeInputSource
	{
		/// <summary>
		/// Holds the device source built by the latest OnAttached; OnDetaching sets it back to
		/// null.
		/// </summary>
		private DeviceInputSource deviceInputSource = null;

		protected override void OnAttached(UIElement eventSource)
		{
			// On a repeated attach the previous device source is detached first, so two device
			// sources are never attached at once.
			if (this.deviceInputSource != null)
			{
				this.deviceInputSource.InputStarting -= this.InputStarting;
				this.deviceInputSource.Detach();
			}
			this.deviceInputSource = new DeviceInputSource(eventSource, false);
			this.deviceInputSource.Container = Container;
			this.deviceInputSource.InputStarting += this.InputStarting;
			this.deviceInputSource.Attach(InputDown, InputMove, InputUp);
			this.deviceInputSource.InputHover += this.InputHover;
		}

		protected override void OnDetaching()
		{
			if (this.deviceInputSource != null)
			{
				this.deviceInputSource.InputStarting -= this.InputStarting;
				this.deviceInputSource.Detach();
			}
			this.deviceInputSource = null;
		}

		private void InputStarting(object sender, DeviceInputStartingEventArgs e)
		{
            this.deviceInputSource.Container = this.Container;
		}

		private void InputDown(object sender, DeviceInputEventArgs e)
		{
			RaiseInputDown(ModeInputEventArgs.FromDeviceInput(e));
		}

		private void InputMove(object sender, DeviceInputEventArgs e)
		{
			RaiseInputMove(ModeInputEventArgs.FromDeviceInput(e));
		}

		private void InputHover(object sender, DeviceInputEventArgs e)
		{
            this.deviceInputSource.Container = this.Container;
			RaiseInputHover(ModeInputEventArgs.FromDeviceInput(e));
		}

		private void InputUp(object sender, DeviceInputEventArgs e)
		{
			RaiseInputUp(ModeInputEventArgs.FromDeviceInput(e));
		}
	}
}
