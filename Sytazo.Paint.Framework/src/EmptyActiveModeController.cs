/*
 * Null object for IActiveModeController. Every member calls ThrowException, which throws only
 * while DebuggingProperties.IsDebug is true; otherwise the calls do nothing.
 */
using System;
using Sytazo.Diagnostics;
using Sytazo.ComponentModel;

namespace Sytazo.Paint.Framework
{
	/// <summary>
	/// 表示 <see cref="IActiveModeController"/> 对象的空实现。
	/// </summary>
	internal class EmptyActiveModeController : IActiveModeController
	{
		public Mode ActiveMode
		{
			get
			{
				ThrowException();
				// Reached only outside debug, where each read returns a new NoneMode instance.
				return new NoneMode();
			}
		}

		public void SetActiveMode(Mode mode)
		{
			ThrowException();
		}

		public void InvalidateActiveMode()
		{
			ThrowException();
		}

		private static void ThrowException()
		{
			if (DebuggingProperties.IsDebug)
			{
				throw new InvalidOperationException(
					"任何时刻都不应该访问到此 IActiveModeController 类型，此类型代表当前被注入的属性是空。" +
					"仅仅只是为了避免业务端抛出空异常。仅调试下抛出，请确定你的代码逻辑，是否当前的模式或 Filter 依然被加入到 Board 中");
			}
		}
	}
}
