using System.Collections.Generic;
using Sytazo.Storage;

namespace Sytazo.Paint
{
	/// <summary>
	/// 表示元素保存信息集合。
	/// </summary>
	[SaveInfoContract("ElementCollection")]
	public class ElementSaveInfoCollection : SaveInfo
	{
		/// <summary>
		/// 获取或设置元素保存信息。
		/// </summary>
		[SaveInfoMember("Elements")]
		public IList<ElementSaveInfo> Elements { get; set; }
	}
}
