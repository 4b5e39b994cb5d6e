using Sytazo.Storage;

namespace Sytazo.Paint
{
	/// <summary>
	/// 表示一个音频保存信息。
	/// </summary>
	[SaveInfoContract("Audio", Description = "音频")]
	public class AudioSaveInfo : MediaSaveInfo
	{
	}
}
