/*
 * Describes a saved group element whose required Elements list holds its child element records,
 * and deep-copies those children when the group is cloned.
 */
using System;
using System.Collections.Generic;
using Sytazo.Storage;

namespace Sytazo.Paint
{
	/// <summary>
	/// 表示组合元素保存信息。
	/// </summary>
	[SaveInfoContract("Group", Description = "组合元素")]
	public class GroupSaveInfo : ElementSaveInfo
	{
		/// <summary>
		/// 获取或设置组合的元素。
		/// </summary>
		[SaveInfoMember("Elements", Description = "组合的元素", IsRequired = true)]
		public IList<ElementSaveInfo> Elements { get; set; }

		protected override ElementSaveInfo CloneElement()
		{
			if (Elements != null)
			{
				for (Int32 i = 0; i < Elements.Count; i++)
				{
					// Each child is replaced in place by its own clone and this same instance is
					// returned; a null list is left as is.
					Elements[i] = Elements[i].Clone();
				}
			}

			return this;
		}
	}
}
