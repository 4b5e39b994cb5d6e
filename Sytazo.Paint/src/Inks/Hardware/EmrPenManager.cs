/*
 * Detects which kind of tablet input produced a WPF input event, for an EMR board whose tablet
 * devices carry names such as "PEN A", "PEN B" or "TOUCH". The static constructor snapshots the
 * tablets present at first use into a dictionary, which IsEmrEnable then scans. GetInputDevice
 * reads the event's tablet name and its first stylus point's pressure, then maps them to PenA,
 * PenB, Touch or Other according to CurrentEMRMode. IsPen and IsSelectedButtonPressed build on the
 * same scaled pressure reading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Sytazo.Windows.Mathematics;

namespace Sytazo.Paint.Inks.Hardware;

/// <summary>
/// EMR笔管理工具
/// </summary>
public static class EmrPenManager
{
	/// <summary>
	/// Keyed by tablet Id and filled only in the static constructor, so tablets attached later are
	/// not listed here.
	/// </summary>
	private static readonly Dictionary<int, InputDeviceInfo> ms_TabletDeviceDictionary;
	public static InputDevice CurrentInputDevice;
	private static EMRMode s_EmrMode = EMRMode.Pen;

	/// <summary>
	/// 笔按钮压感1
	/// </summary>
	private const double ms_UsbPenButton1PressureFactor = 2044;

	/// <summary>
	/// 笔按钮压感2
	/// </summary>
	private const double ms_UsbPenButton2PressureFactor = 2045;
	/// <summary>
	/// 浮点误差容忍范围
	/// </summary>
	private const double c_FloatPointerErrTolerance = 0.00001;
	private const string c_EmrPenADeviceName = "PEN A";
	private const string c_EmrPenBDeviceName = "PEN B";
	private const string c_EmrTouchDeviceName = "TOUCH";
	private const string c_EmrPenDeviceName = "PEN";

	static EmrPenManager()
	{
		ms_TabletDeviceDictionary = new Dictionary<int, InputDeviceInfo>();
		CurrentInputDevice = InputDevice.Other;
		// Dictionary.Add throws if two tablets report the same Id, which would fail the whole type
		// initializer.
		foreach (var ctds in Tablet.TabletDevices.OfType<TabletDevice>())
		{
			InputDeviceInfo tmpCtds = new(ctds.Id, ctds.Name, ctds.ProductId, ctds.Type);
			ms_TabletDeviceDictionary.Add(ctds.Id, tmpCtds);
		}
	}

	/// <summary>
	/// 当前的EMR模式
	/// </summary>
	public static EMRMode CurrentEMRMode
	{
		get { return s_EmrMode; }
		set
		{
			s_EmrMode = value;
		}
	}

	/// <summary>
	/// 当前设备是否为paper和ppt
	/// </summary>
	/// <returns></returns>
	public static bool IsEmrEnable()
	{
		// Empty or null names are skipped first because IsEmrInputDevice calls Contains on the
		// name, and that would throw on null.
		return ms_TabletDeviceDictionary.Values.Any(device => !string.IsNullOrEmpty(device.Name) && IsEmrInputDevice(device));
	}

	/// <summary>
	/// 判断当前笔是否为PenA/PenB
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	public static bool IsPen(InputEventArgs e)
	{
		InputDevice inputDevice = GetInputDevice(e);
		return inputDevice == InputDevice.PenA || (inputDevice == InputDevice.PenB);
	}

	/// <summary>
	/// 选择按钮是否有效按下
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	public static bool IsSelectedButtonPressed(StylusEventArgs e)
	{
		var stylusPoints = e.GetStylusPoints((IInputElement)e.Source);
		// Pressure is scaled to 0..2047 and rounded half up, e.g. 0.9985 * 2047 = 2043.93, + 0.5
		// gives 2044, which matches button 1. No stylus points gives 0, which is never pressed.
		var pressureFactor = Math.Abs(Math.Floor(((stylusPoints.Count > 0) ? stylusPoints[0].PressureFactor : 0) * 2047 + 0.5));
		// Both sides are whole numbers after Floor, so the tolerance only absorbs floating point
		// noise.
		return Math.Abs(pressureFactor - ms_UsbPenButton1PressureFactor) < c_FloatPointerErrTolerance ||
			   Math.Abs(pressureFactor - ms_UsbPenButton2PressureFactor) < c_FloatPointerErrTolerance;
	}

	/// <summary>
	/// 根据不同的Emr模式，获取不同的设备类型
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	public static InputDevice GetInputDevice(InputEventArgs e)
	{
		// Non-stylus events, and any exception while reading the device or its points, give Other.
		var ret = InputDevice.Other;
		if (e is StylusEventArgs args)
		{
			try
			{
				var tabletDeviceName = args.StylusDevice.TabletDevice.Name;
				var stylusPoints = args.StylusDevice.GetStylusPoints((IInputElement)args.Source);
				var pressureFactor = (stylusPoints.Count > 0) ? stylusPoints[0].PressureFactor : 0;
				return GetInputDevice(tabletDeviceName, pressureFactor);
			}
			catch { }
		}

		return ret;
	}

	private static InputDevice GetInputDevice(string tabletDeviceName, float pressureFactor)
	{
		var inputDevice = InputDevice.Other;
		if (!string.IsNullOrWhiteSpace(tabletDeviceName))
		{
			try
			{
				// Upper-casing makes the match case-insensitive against the upper-case name
				// constants.
				tabletDeviceName = tabletDeviceName.ToUpper();
				switch (CurrentEMRMode)
				{
					case EMRMode.Pen:
						// "PEN A" is tested before "PEN B", and touch is tested last; names
						// matching nothing stay Other.
						if (tabletDeviceName.Contains(c_EmrPenADeviceName))
						{
							inputDevice = InputDevice.PenA;
						}
						else if (tabletDeviceName.Contains(c_EmrPenBDeviceName))
						{
							inputDevice = InputDevice.PenB;
						}
						else if (tabletDeviceName.Contains(c_EmrTouchDeviceName))
						{
							inputDevice = InputDevice.Touch;
						}
						break;
					case EMRMode.Multitouch: //打压情况下，PenA和PenB无法分开
						// "PEN" matches both pen names, so the pen is told apart by the parity of
						// the scaled pressure: odd gives PenA, even gives PenB. For example, 0.5 *
						// 2047 + 0.5 = 1024, which is even, so PenB.
						if (tabletDeviceName.Contains(c_EmrPenDeviceName))
						{
							if (Nearly.Equals(Math.Floor(pressureFactor * 2047 + 0.5) % 2, 1,
								  c_FloatPointerErrTolerance))
							{
								inputDevice = InputDevice.PenA;
							}
							else
							{
								inputDevice = InputDevice.PenB;
							}
						}
						else if (tabletDeviceName.Contains(c_EmrTouchDeviceName))
						{
							inputDevice = InputDevice.Touch;
						}

						break;
					default:
						// Any other mode reports every pen-named tablet as PenA.
						if (tabletDeviceName.Contains(c_EmrPenDeviceName))
						{
							inputDevice = InputDevice.PenA;
						}
						else if (tabletDeviceName.Contains(c_EmrTouchDeviceName))
						{
							inputDevice = InputDevice.Touch;
						}
						break;
				}
			}
			catch
			{
				// ignored
			}
		}
		return inputDevice;
	}

	/// <summary>
	/// The match is case-sensitive and needs a non-null Name, unlike GetInputDevice, which
	/// upper-cases the name first.
	/// </summary>
	internal static bool IsEmrInputDevice(InputDeviceInfo device)
	{
		return device.Name.Contains(c_EmrPenADeviceName) || device.Name.Contains(c_EmrPenBDeviceName);
	}
}
