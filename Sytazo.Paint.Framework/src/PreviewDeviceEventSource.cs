/*
 * Turns the preview (tunnelling) mouse and stylus events of an input element into the base class's
 * device handlers. RegisterEvents attaches six handlers to InnerEventSource and UnregisterEvents
 * detaches the same six, so the two are used in pairs; both do nothing while InnerEventSource is
 * null.
 */
using System.Windows;
using System.Windows.Input;

namespace Sytazo.Paint.Framework
{
	/// <summary>
	/// 将预览 <see cref="Stylus"/> 和 <see cref="Mouse"/> 的事件转换成 <see cref="DeviceEventArgs"/>。
	/// </summary>
	internal class PreviewDeviceEventSource : DeviceEventSource
	{
		/// <summary>
		/// 初始化 <see cref="PreviewDeviceEventSource"/> 的新实例，并将数据文件来自指定的元素。
		/// </summary>
		/// <param name="inputElement">提供事件数据的 <see cref="IInputElement"/>。</param>
		public PreviewDeviceEventSource(IInputElement inputElement)
			: base(inputElement)
		{
		}

		/// <summary>
		/// 注册将要处理的事件。
		/// </summary>
		/// <param name="inputElement"></param>
		public sealed override void RegisterEvents(IInputElement inputElement)
		{
			if (InnerEventSource == null)
			{
				return;
			}
			// Preview events tunnel, so these handlers run before the element's own bubbling
			// handlers; only the left mouse button is wired.
			InnerEventSource.PreviewMouseLeftButtonDown += OnMouseDown;
			InnerEventSource.PreviewMouseMove += OnMouseMove;
			InnerEventSource.PreviewMouseLeftButtonUp += OnMouseUp;
			InnerEventSource.PreviewStylusDown += OnStylusDown;
			InnerEventSource.PreviewStylusMove += OnStylusMove;
			InnerEventSource.PreviewStylusUp += OnStylusUp;
		}

		/// <summary>
		/// 取消注册将要处理的事件。
		/// </summary>
		public sealed override void UnregisterEvents()
		{
			if (InnerEventSource == null)
			{
				return;
			}
			// Each removal must match a handler added in RegisterEvents, or the source keeps
			// calling this object.
			InnerEventSource.PreviewMouseLeftButtonDown -= OnMouseDown;
			InnerEventSource.PreviewMouseMove -= OnMouseMove;
			InnerEventSource.PreviewMouseLeftButtonUp -= OnMouseUp;
			InnerEventSource.PreviewStylusDown -= OnStylusDown;
			InnerEventSource.PreviewStylusMove -= OnStylusMove;
			InnerEventSource.PreviewStylusUp -= OnStylusUp;
		}
	}
}
