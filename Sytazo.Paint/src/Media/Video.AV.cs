/*
 * Holds the per-instance and shared state of the video control. The instance state is the view,
 * the backing value for MediaState, the timer that keeps the system awake and the window being
 * watched. The shared state is the static proxy, the failure handler and the play button image,
 * which apply to every Video.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Point = System.Windows.Point;
using System.ComponentModel.Design;
using System.Threading;
using System.Timers;
using Sytazo.IO;
using Sytazo.Paint.Features.Elements;
using Sytazo.Paint.Features.Elements.Geometry3D;
using Sytazo.Paint.Features.Storage;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Media.AV_;
using Sytazo.Windows;
using Sytazo.Windows.Controls;
using Sytazo.Windows.Media;
using MediaInfo;
using Sytazo.Paint.Features.Storage.SaveInfo;
using TimeSpan = System.TimeSpan;
using Uri = System.Uri;
using Win32 = Sytazo.Windows.SystemSleep;

namespace Sytazo.Paint.Media
{
	public sealed partial class Video
	{
		/// <summary>
		/// 视频显示视图
		/// </summary>
		private readonly VideoView View;

		/// <summary>
		/// Backing value for MediaState; only its setter writes it, so each real change runs
		/// OnMediaStateChanged.
		/// </summary>
		private PlayState _playState;

		/// <summary>
		/// 空闲线程
		/// </summary>
		private System.Timers.Timer? _resetIdleTimer;

		/// <summary>
		/// Set to true by SetThumbnail; with an unchanged path it lets SetThumbnail skip reloading
		/// the same image.
		/// </summary>
		private bool _isDefaultThumbnail;
		private static ImageSource? s_globalPlayButtonImage;
		private static IMediaProxy? _imageProxy;
		private static IMediaEventHandler? _imageEventHandler;
		/// <summary>
		/// Window found on Loaded; its Closed and IsVisibleChanged events close the video until
		/// Unloaded detaches them.
		/// </summary>
		private Window? _ownerWindow;
		/// <summary>
		/// True only while SetSaveInfo runs; InitializeMediaInfo reads it to skip automatic
		/// resizing and the width/height swap.
		/// </summary>
		private bool _saveInfoSet;

	}
}
