/*
 * Base save record for media elements. It holds the file name, a required source location and play
 * points, plus a duration and volume that are marked IsRuntime.
 */
using System;
using Sytazo.Storage;
using Sytazo.Storage.Standard;
using Uri = Sytazo.Storage.Standard.Uri;
using TimeSpan = Sytazo.Storage.Standard.TimeSpan;

namespace Sytazo.Paint
{
	/// <summary>
	/// 表示媒体保存信息。
	/// </summary>
	public abstract class MediaSaveInfo : ElementSaveInfo
	{
		/// <summary>
		/// 获取或设置媒体的文件名。
		/// </summary>
		[SaveInfoMember("MediaName")]
		public String MediaName { get; set; }

		/// <summary>
		/// 获取或设置媒体的文件路径。
		/// </summary>
		[SaveInfoMember("Source", IsRequired = true)]
		public Uri Source { get; set; }

		/// <summary>
		/// 获取或设置媒体的播放时长。
		/// </summary>
		[SaveInfoMember("Duration", IsRuntime = true)]
		public TimeSpan Duration { get; set; }

		/// <summary>
		/// 获取或设置媒体的音量大小。
		/// </summary>
		[SaveInfoMember("Volume", IsRuntime = true)]
		public Double Volume { get; set; }

		/// <summary>
		/// 获取或设置媒体的播放起点。
		/// </summary>
		[SaveInfoMember("PlayPoints")]
		public TimeSpanArray PlayPoints { get; set; }

		/// <summary>
		/// Every derived media record starts with a volume of 0.5 until another value is assigned.
		/// </summary>
		protected MediaSaveInfo() => Volume = 0.5;
	}
}
