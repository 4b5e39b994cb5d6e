using System;
using System.Windows;
using System.Windows.Input;
using Sytazo.Windows.Input;

namespace Sytazo.Windows.TextEditorPlus.Utils
{
	/// <summary>
	/// 文本输入时的鼠标点击信息的的附加属性及其方法集。
	/// </summary>
	/// <remarks>
	/// 一般用于检测双击或多次（三次及以上）快速点击（一般指500毫秒）检测。
	/// </remarks>
	internal class InputGestureInfo
	{
		private int _clickCount;

		/// <summary>
		/// Times are int milliseconds and compared by subtraction. Unchecked int arithmetic wraps,
		/// so short gaps still measure correctly when the tick counter rolls over.
		/// </summary>
		private int _lastClick = int.MaxValue; // Win32 GetMessageTime 返回的是 int
		private Rect _lastClickRect;
		private Point _lastClickPoint;

		/// <summary>
		/// 快速单击的次数
		/// </summary>
		internal int ClickCount
		{
			get => _clickCount;
			private set => _clickCount = value;
		}

		/// <summary>
		/// 记录当前  MouseDown 事件  
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		internal void RecordDown(IInputElement sender, MouseButtonEventArgs e)
		{
			var doubleClickTimeAsUint = NativeMethod.GetDoubleClickTime();
			var doubleClickSize = new Size(NativeMethod.GetSystemMetrics(NativeMethod.SystemMetric.SM_CXDOUBLECLK), NativeMethod.GetSystemMetrics(NativeMethod.SystemMetric.SM_CYDOUBLECLK));
			var point = TextHelperInner.CorrectPosition(e, (UIElement)sender);
			var timestamp = e.Timestamp;
			// The count resets when the click falls outside the box around the previous click, or
			// comes later than the system double-click time.
			if (!_lastClickRect.Contains(point) || timestamp - _lastClick > doubleClickTimeAsUint)
			{
				ClickCount = 0;
			}
			ClickCount++;
			_lastClick = timestamp;
			// A zero-size rect is inflated by half the system double-click size, so the box is
			// centred on the click. For example, a width of 4 gives 2 units of tolerance on each
			// side.
			_lastClickRect = new Rect(point, new Size());
			_lastClickRect.Inflate(doubleClickSize.Width / 2, doubleClickSize.Height / 2);
		}

		/// <summary>
		/// 记录当前  鼠标按下 位置
		/// </summary>
		/// <param name="position"></param>
		/// <param name="type"></param>
		public void RecordDown(Point position, DeviceType type)
		{
			var thresholdSquared = GetThresholdSquared(type);
			var currTime = Environment.TickCount; // do not use e.Timestamp: using WPF input events in unit tests doesn't work with SimulateMouseMove+ButtonDown+ButtonUp because the timestamp budget doesn't increase fast enough
			// This overload uses a fixed 500 ms window instead of the system setting. Distance is
			// compared squared to avoid a square root, so the mouse threshold of 16 means within 4
			// units.
			if (currTime - _lastClick > 500 || (_lastClickPoint - position).LengthSquared > thresholdSquared)
			{
				// reset _clickCount if last click is too long ago or too far away from the current position
				ClickCount = 0;
			}

			ClickCount++;
			_lastClick = currTime;
			_lastClickPoint = position;
		}

		private int GetThresholdSquared(DeviceType type) //在 kb、鼠标、触摸设备下的阈值不一样
		{
			switch (type)
			{
				case DeviceType.Keyboard:
					return 1;
				case DeviceType.Mouse:
					return 16;
				case DeviceType.Stylus:
					return 100;
				default:
					// Only keyboard, mouse and stylus have thresholds. Any other device type
					// throws.
					throw new ArgumentOutOfRangeException(nameof(type), type, null);
			}
		}
	}
}
