using Sytazo.Diagnostics;

namespace Sytazo.Paint.Framework
{
	/// <summary>
	/// 提供模式在切换时的数据信息。
	/// </summary>
	public sealed class ModeSwitchingArgs
	{
		/// <summary>
		/// 获取原始模式对象。
		/// </summary>
		public Mode SourceMode { get; internal set; }

		/// <summary>
		/// 获取目标模式对象。
		/// </summary>
		public Mode TargetMode { get; internal set; }

		/// <summary>
		/// 获取或设置一个值，该值指示禁用源模式。
		/// </summary>
		public bool SuppressSourceModeUnselect { get; set; }
	}
}
