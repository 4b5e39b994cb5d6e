using Sytazo.Diagnostics;

namespace Sytazo.Paint.Framework
{
	/// <summary>
	/// 提供模式在切换时的数据信息。
	/// </summary>
	public sealed class ModeSwitchedArgs
	{
		/// <summary>
		/// 获取原始模式对象。
		/// </summary>
		public Mode SourceMode { get; internal set; }

		/// <summary>
		/// 获取目标模式对象。
		/// </summary>
		public Mode TargetMode { get; internal set; }
	}
}
