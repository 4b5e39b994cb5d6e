using System;
using System.Windows;
using System.Windows.Input;

namespace Sytazo.Paint.Framework
{
	/// <summary>
	/// 将 <see cref="Stylus"/> 和 <see cref="Mouse"/> 的事件转换成 <see cref="DeviceEventArgs"/>。
	/// </summary>
	internal class DeviceEventSource : IDeviceEventSource
	{
		/// <summary>
		/// 初始化 <see cref="DeviceEventSource"/> 类的新实例，并将数据文件来自指定的元素。
		/// </summary>
		/// <param name="inputElement">提供事件数据的 <see cref="IInputElement"/>。</param>
		public DeviceEventSource(IInputElement inputElement)
		{
			InnerEventSource = inputElement;
		}

		/// <summary>
		/// 初始化 <see cref="DeviceEventSource"/> 类的新实例。
		/// </summary>
		public DeviceEventSource()
		{
		}

		/// <summary>
		/// 获取或设置提供事件数据的 <see cref="IInputElement"/>。
		/// </summary>
		public IInputElement InnerEventSource
		{
			get
			{
				return _innerEventSource;
			}
			private set
			{
				// Handlers are detached from the old element before the new one is attached, so
				// events are never delivered twice.
				if (_innerEventSource != null)
				{
					UnregisterEvents();
				}
				_innerEventSource = value;
				if (_innerEventSource != null)
				{
					// This is a virtual call from a setter that the constructor uses, so a derived
					// override runs before the derived constructor body.
					RegisterEvents(_innerEventSource);
				}
			}
		}

		private IInputElement _innerEventSource;

		/// <summary>
		/// 当设备按下时发生。
		/// </summary>
		public event EventHandler<DeviceEventArgs> DeviceDown;
		/// <summary>
		/// 当设备移动时发生。
		/// </summary>
		public event EventHandler<DeviceEventArgs> DeviceMove;
		/// <summary>
		/// 当设备抬起时发生。
		/// </summary>
		public event EventHandler<DeviceEventArgs> DeviceUp;

		/// <summary>
		/// 注册将要处理的事件。
		/// </summary>
		/// <param name="inputElement"></param>
		public virtual void RegisterEvents(IInputElement inputElement)
		{
			// The argument is ignored; subscriptions are made on InnerEventSource.
			if (InnerEventSource == null)
			{
				return;
			}
			InnerEventSource.StylusDown += OnStylusDown;
			InnerEventSource.StylusMove += OnStylusMove;
			InnerEventSource.StylusUp += OnStylusUp;
			InnerEventSource.MouseLeftButtonDown += OnMouseDown;
			InnerEventSource.MouseMove += OnMouseMove;
			InnerEventSource.MouseLeftButtonUp += OnMouseUp;
		}

		/// <summary>
		/// 取消注册将要处理的事件。
		/// </summary>
		public virtual void UnregisterEvents()
		{
			if (InnerEventSource == null)
			{
				return;
			}			
			InnerEventSource.StylusDown -= OnStylusDown;
			InnerEventSource.StylusMove -= OnStylusMove;
			InnerEventSource.StylusUp -= OnStylusUp;
			InnerEventSource.MouseLeftButtonDown -= OnMouseDown;
			InnerEventSource.MouseMove -= OnMouseMove;
			InnerEventSource.MouseLeftButtonUp -= OnMouseUp;
		}

		/// <summary>
		/// 鼠标按下后处理事件。
		/// </summary>
		/// <param name="sender">来源对象。</param>
		/// <param name="e">鼠标按下事件参数。</param>
		protected void OnMouseDown(object sender, MouseButtonEventArgs e)
		{
			// Mouse events promoted from stylus input are dropped, because the stylus handlers
			// already raise them.
			if (e.StylusDevice != null)
			{
				return;
			}
			Raise(DeviceDown, GetMouseDeviceEventArgs(e));
		}

		/// <summary>
		/// 鼠标移动后处理事件。
		/// </summary>
		/// <param name="sender">来源对象。</param>
		/// <param name="e">鼠标移动事件参数。</param>
		protected void OnMouseMove(object sender, MouseEventArgs e)
		{
			if (e.StylusDevice != null)
			{
				return;
			}
			Raise(DeviceMove, GetMouseDeviceEventArgs(e));
		}

		/// <summary>
		/// 鼠标抬起后处理事件。
		/// </summary>
		/// <param name="sender">来源对象。</param>
		/// <param name="e">鼠标按下事件参数。</param>
		protected void OnMouseUp(object sender, MouseButtonEventArgs e)
		{
			if (e.StylusDevice != null)
			{
				return;
			}
			Raise(DeviceUp, GetMouseDeviceEventArgs(e));
		}

		/// <summary>
		/// 脚触笔按下后处理事件。
		/// </summary>
		/// <param name="sender">来源对象。</param>
		/// <param name="e">脚触笔按下事件参数。</param>
		protected void OnStylusDown(object sender, StylusEventArgs e)
		{
			Raise(DeviceDown, GetStylusDeviceEventArgs(e));
		}

		/// <summary>
		/// 脚触笔移动后处理事件。
		/// </summary>
		/// <param name="sender">来源对象。</param>
		/// <param name="e">脚触笔移动事件参数。</param>
		protected void OnStylusMove(object sender, StylusEventArgs e)
		{
			Raise(DeviceMove, GetStylusDeviceEventArgs(e));
		}

		/// <summary>
		/// 脚触笔抬起后处理事件。
		/// </summary>
		/// <param name="sender">来源对象。</param>
		/// <param name="e">脚触笔按下事件参数。</param>
		protected void OnStylusUp(object sender, StylusEventArgs e)
		{
			Raise(DeviceUp, GetStylusDeviceEventArgs(e));
		}

		private DeviceEventArgs GetMouseDeviceEventArgs(MouseEventArgs e)
		{
			// The mouse ID is always int.MaxValue here; the overload that takes a device ID is not
			// used.
			return new MouseDeviceEventArgs(
				e.GetPosition(InnerEventSource),
				e);
		}

		private DeviceEventArgs GetStylusDeviceEventArgs(StylusEventArgs e)
		{
			return new TouchDeviceEventArgs(
				e.GetPosition(InnerEventSource),
				e, e.StylusDevice.Id);
		}

		private void Raise<T>(EventHandler<T> eventDelegate, T e) where T : EventArgs
		{
			eventDelegate?.Invoke(this, e);
		}
	}
}
