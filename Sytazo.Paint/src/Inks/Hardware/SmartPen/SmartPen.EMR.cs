/*
 * Tracks the EMR pen, which counts as writable only when both the enabled flag and the connected
 * flag are set, and reports it to the connection logic as SP08.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Sytazo.Windows.Threading;

namespace Sytazo.Paint.Inks.Hardware.SmartPen;

public static partial class SmartPen
{
	internal static bool IsEmrPenConnected { get; set; } = false;

	/// <summary>
	/// 临时的 Emr 启用情况（以当前连接的硬件为主，可能被 Settings 设定为关闭）
	/// </summary>
	public static bool IsEmrEnabled { get; set; } = false;

	/// <summary>
	/// 最终的 Emr 启用情况（同时满足连接状态+用户设定为启用）
	/// </summary>
	public static bool IsEmrPenWritable => IsEmrEnabled && IsEmrPenConnected;

	/// <summary>
	/// Each read returns a new delegate. Invoking it does nothing unless EMR is enabled. Otherwise
	/// it marks the pen connected, sets the cached connection to SP08 and raises the change event.
	/// </summary>
	internal static Action OnEmrPenConnected => () =>
	{
		if (!IsEmrEnabled)
		{
			return;
		}

		IsEmrPenConnected = true;
		currentConnection = SmartPenType.SP08;
		OnIsConnectedChanged();
	};

	/// <summary>
	/// Reads only the flag that OnEmrPenConnected sets.
	/// </summary>
	private static SmartPenType TestEmrPenConnected()
	{
		return IsEmrPenConnected ? SmartPenType.SP08 : SmartPenType.NotConnected;
	}
}
