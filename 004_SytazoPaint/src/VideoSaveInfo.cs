using System;
using Sytazo.Storage;

namespace Sytazo.Paint
{
	/// <summary>
	/// 表示一个视频保存信息。
	/// </summary>
	[SaveInfoContract("Video", Description = "视频")]
	public class VideoSaveInfo : MediaSaveInfo
	{
		/// <summary>
		/// 获取或设置媒体的缩略图。
		/// </summary>
		[SaveInfoMember("Thumbnail", IsRuntime = true)]
		public String Thumbnail { get; set; }

		/// <summary>
		/// 获取或设置视频的原始宽度。
		/// </summary>
		[SaveInfoMember("NaturalVideoWidth", IsRuntime = true)]
		public Int32 NaturalVideoWidth { get; set; }

		/// <summary>
		/// 获取或设置视频的原始高度。
		/// </summary>
		[SaveInfoMember("NaturalVideoHeight", IsRuntime = true)]
		public Int32 NaturalVideoHeight { get; set; }
	}
}
