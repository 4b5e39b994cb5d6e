/*
 * Models table cell borders at two levels. TableCellBorderStyle holds six line slots for one cell:
 * four sides and two diagonals. TableCellBorderStyleInfoCollection maps packed row/column keys to
 * TableCellBorderStyleInfo entries for many cells. Both compare by content, and both treat null or
 * empty lines as no border. When the two counts differ, the collection's Equals ignores a cell
 * that one side lacks, as long as that cell has no border.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sytazo.Paint.Table.Utils;

namespace Sytazo.Paint.Table;

/// <summary>
/// GetAllBorderLines fixes the slot order as left, top, right, bottom, then the two diagonals, and
/// Equals, WholeBorderLineAreEquals and HasLines all rely on that order.
/// </summary>
public class TableCellBorderStyle : Sytazo.Paint.Table.Utils.NotifyBase, System.IEquatable<TableCellBorderStyle>
{
    TableCellBorderLineStyle topBorderLine;
    TableCellBorderLineStyle bottomBorderLine;
    TableCellBorderLineStyle leftBorderLine;
    TableCellBorderLineStyle rightBorderLine;
    TableCellBorderLineStyle leftTopToRightBottomBorderLine;
    TableCellBorderLineStyle leftBottomToRightTopBorderLine;

    /// <summary>
    /// Must equal the number of lines GetAllBorderLines yields, because Equals and
    /// WholeBorderLineAreEquals index the materialized lists up to LineCount - 1.
    /// </summary>
    public const int LineCount = 6;

	public            TableCellBorderLineStyle TopBorderLine  { get => this.topBorderLine; set => SetValue(ref this.topBorderLine, value); }
	public            TableCellBorderLineStyle BottomBorderLine  { get => this.bottomBorderLine;  set => SetValue(ref this.bottomBorderLine,  value); }
	public            TableCellBorderLineStyle LeftBorderLine  { get => this.leftBorderLine;  set => SetValue(ref this.leftBorderLine,  value); }
	public            TableCellBorderLineStyle RightBorderLine  { get => this.rightBorderLine;  set => SetValue(ref this.rightBorderLine,  value); }
	public            TableCellBorderLineStyle LeftTopToRightBottomBorderLine  { get => this.leftTopToRightBottomBorderLine; set => SetValue(ref this.leftTopToRightBottomBorderLine, value); }
	public            TableCellBorderLineStyle LeftBottomToRightTopBorderLine  { get => this.leftBottomToRightTopBorderLine; set => SetValue(ref this.leftBottomToRightTopBorderLine, value); }
	/// <summary>
	/// 克隆此实例
	/// </summary>
	/// <returns></returns>
	public TableCellBorderStyle Clone()
	{
		// A style whose slots are all null or IsEmpty becomes a fresh empty instance, so empty
		// line objects are dropped. Otherwise each non-null line is copied with its own Clone, and
		// null slots stay null.
		if (this.HasLines)
			return new()
			{
				LeftBorderLine = this.leftBorderLine?.Clone(),
				RightBorderLine = this.rightBorderLine?.Clone(),
				TopBorderLine = this.topBorderLine?.Clone(),
				BottomBorderLine = this.bottomBorderLine?.Clone(),
				LeftBottomToRightTopBorderLine = this.leftBottomToRightTopBorderLine?.Clone(),
				LeftTopToRightBottomBorderLine = this.leftTopToRightBottomBorderLine?.Clone(),
			};
		else
		{
			return new();
		}
	}

	public IEnumerable<TableCellBorderLineStyle> GetAllBorderLines()
	{
		yield return this.LeftBorderLine;
		yield return this.TopBorderLine;
		yield return this.RightBorderLine;
		yield return this.BottomBorderLine;
		yield return this.LeftTopToRightBottomBorderLine;
		yield return this.LeftBottomToRightTopBorderLine;
	}

	/// <summary>
	/// 判断两个边框样式是否相等
	/// </summary>
	/// <param name="border"></param>
	/// <returns></returns>
	public bool Equals(TableCellBorderStyle border)
	{
		// Slot i is matched only against slot i of the other style, so a left line equal to the
		// other style's top line does not count.
		var compareSourceList = this.GetAllBorderLines().ToList();
		var comparerTargetList = border.GetAllBorderLines().ToList();
		var comparer = new CommonEqualityComparer<TableCellBorderLineStyle>();
		for (int i = 0; i < TableCellBorderStyle.LineCount; i++)
		{
			if (!comparer.Equals(compareSourceList[i], comparerTargetList[i]))
				return false;
		}

		return true;
	}

	/// <summary>
	/// 边框线是否都相等
	/// </summary>
	/// <returns>true代表全部边框是一样的，false代表边框线不是一样的</returns>
	public bool WholeBorderLineAreEquals()
	{
		var comparerSource = this.GetAllBorderLines().ToList();
		// The left line is the reference, and the loop compares the other five with it, diagonals
		// included. Equal sides with a differing diagonal therefore return false.
		var comparerTarget = comparerSource.FirstOrDefault();
		var comparer = new CommonEqualityComparer<TableCellBorderLineStyle>();
		for (int i = 1; i < TableCellBorderStyle.LineCount; i++)
		{
			if (!comparer.Equals(comparerTarget, comparerSource[i]))
				return false;
		}

		return true;
	}

	/// <summary>
	/// 判断此实例是否包含线
	/// </summary>
	public bool HasLines
	{
		get
		{
			foreach (var item in this.GetAllBorderLines())
			{
				// A slot counts only if it is non-null and not IsEmpty, and a diagonal alone is
				// enough to make this true.
				if (item != null && !item.IsEmpty)
					return true;
			}

			return false;
		}
	}

	/// <summary>
	/// 设置全部边框线
	/// </summary>
	/// <param name="line"></param>
	public void SetWholeBorderLine(TableCellBorderLineStyle line)
	{
		// One instance is stored in all six slots, so a change made to that object through one
		// property shows through every other one.
		this.LeftBorderLine = line;
		this.TopBorderLine = line;
		this.RightBorderLine = line;
		this.BottomBorderLine = line;
		this.LeftTopToRightBottomBorderLine = line;
		this.LeftBottomToRightTopBorderLine = line;
	}

	/// <summary>
	/// 设置矩形边框线
	/// </summary>
	/// <param name="line"></param>
	public void SetRectangleBorderLine(TableCellBorderLineStyle line)
	{
		// Only the sides are replaced, and the diagonals keep their old values. The same
		// shared-instance rule as SetWholeBorderLine applies.
		this.LeftBorderLine = line;
		this.TopBorderLine = line;
		this.RightBorderLine = line;
		this.BottomBorderLine = line;
	}

	/// <summary>
	/// 获取矩形边框线
	/// </summary>
	/// <returns></returns>
	public IEnumerable<TableCellBorderLineStyle> GetRectangleBorderLine()
	{
		yield return this.LeftBorderLine;
		yield return this.TopBorderLine;
		yield return this.RightBorderLine;
		yield return this.BottomBorderLine;
	}

	/// <summary>
	/// Runs the action on the existing side objects in left, top, right, bottom order, so edits
	/// happen in place. Diagonals are not visited, and a null side is passed as null.
	/// </summary>
	public void SetRectangleBorderLine(Action<TableCellBorderLineStyle> action)
	{
		if (action is null)
			throw new ArgumentNullException(nameof(action));

		foreach (var item in this.GetRectangleBorderLine())
		{
			action(item!);
		}
	}

	/// <summary>
	/// 转换为保存信息
	/// </summary>
	/// <returns></returns>
	public TableCellBoundsOutlineExtensionSaveInfo? ToSaveInfo()
	{
		// A null result means no slot holds a non-empty line.
		if (!this.HasLines)
			return null;

		TableCellBoundsOutlineExtensionSaveInfo info = new();
		// Only the four sides are written. A side whose line is null, or whose ToSaveInfo returns
		// null, leaves that outline as new() set it.
		TableCellOutlineSaveInfo? outlineInfo = this.LeftBorderLine?.ToSaveInfo();
		if (outlineInfo is not null)
			info.LeftOutline = outlineInfo;

		outlineInfo = this.RightBorderLine?.ToSaveInfo();
		if (outlineInfo is not null)
			info.RightOutline = outlineInfo;

		outlineInfo = this.TopBorderLine?.ToSaveInfo();
		if (outlineInfo is not null)
			info.TopOutline = outlineInfo;

		outlineInfo = this.BottomBorderLine?.ToSaveInfo();
		if (outlineInfo is not null)
			info.BottomOutline = outlineInfo;
		return info;
	}
}

public class TableCellBorderStyleInfoCollection : System.IEquatable<TableCellBorderStyleInfoCollection>
{
	/// <summary>
	/// The row goes in the high 32 bits of the key and the column in the low 32 bits. Dictionary
	/// order is unspecified, so enumeration need not follow rows or columns.
	/// </summary>
	private Dictionary<ulong, TableCellBorderStyleInfo> items = new Dictionary<ulong, TableCellBorderStyleInfo>();

	#region 构造函数
		public TableCellBorderStyleInfoCollection()
		{
		}
		#endregion

		#region 公开属性

		/// <summary>
		/// 获取包含在内的元素数
		/// </summary>
		public int Count => this.items.Count;

		/// <summary>
		/// 获取值，该值指示集合是否为只读
		/// </summary>
		public bool IsReadOnly => false;

		/// <summary>
		/// 是否存在边框
		/// </summary>
		public bool HasBorder
		{
			get
			{
				// Entries without borders may be stored. They do not make this true; only an entry
				// whose HasBorder is true does.
				if (this.Count == 0)
					return false;

				foreach (var item in this.items)
				{
					if (item.Value.HasBorder)
						return true;
				}

				return false;
			}
		}
		#endregion

		#region 公开方法
		/// <summary>
		/// 创建键
		/// </summary>
		/// <param name="rowIndex"></param>
		/// <param name="columnIndex"></param>
		/// <returns></returns>
		private ulong CreateKey(System.Int32 rowIndex, System.Int32 columnIndex)
		{
			// For row 3 and column 5, 3 << 32 = 12884901888, and OR 5 gives 12884901893. The key
			// round-trips only for non-negative indices, since a negative column is sign-extended
			// into the high bits.
			return ((System.UInt64)rowIndex) << 32 | (System.UInt64)columnIndex;
		}

		/// <summary>
		/// 获取行索引和列索引
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		private (System.Int32 rowIndex, System.Int32 columnIndex) GetRowIndexAndColumnIndex(ulong key)
		{
			// Inverse of CreateKey, so 12884901893 splits back into row 3 and column 5.
			var rowIndex = (System.Int32)((key >> 32) & uint.MaxValue);
			var columnIndex = (System.Int32)(key & uint.MaxValue);
			return (rowIndex, columnIndex);
		}

		/// <summary>
		/// 添加
		/// </summary>
		/// <param name="rowIndex"></param>
		/// <param name="columnIndex"></param>
		/// <param name="styleInfo"></param>
		public void Add(System.Int32 rowIndex, System.Int32 columnIndex, TableCellBorderStyleInfo styleInfo)
		{
			var key = CreateKey(rowIndex, columnIndex);
			// Dictionary.Add throws if the cell already has an entry, while the indexer setter
			// replaces it.
			this.items.Add(key, styleInfo);
		}

		/// <summary>
		/// 清空数据
		/// </summary>
		public void Clear()
		{
			this.items.Clear();
		}

		/// <summary>
		/// 包含此索引
		/// </summary>
		/// <param name="rowIndex"></param>
		/// <param name="columnIndex"></param>
		/// <returns></returns>
		public System.Boolean Contains(System.Int32 rowIndex, System.Int32 columnIndex)
		{
			return this.items.ContainsKey(CreateKey(rowIndex, columnIndex));
		}

		/// <summary>
		/// 包含值
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public System.Boolean Contains(TableCellBorderStyleInfo item)
		{
			// A linear scan over all values using their default equality, ignoring which cell
			// holds them.
			return this.GetEnumerator().Contains(item);
		}

		/// <summary>
		/// 移除元素
		/// </summary>
		/// <param name="rowIndex"></param>
		/// <param name="columnIndex"></param>
		/// <returns></returns>
		public System.Boolean Remove(System.Int32 rowIndex, System.Int32 columnIndex)
		{
			return this.items.Remove(CreateKey(rowIndex, columnIndex));
		}

		/// <summary>
		/// 返回迭代器
		/// </summary>
		/// <returns></returns>
		public IEnumerable<TableCellBorderStyleInfo> GetEnumerator()
		{
			// Values are yielded lazily. Adding or removing cells during enumeration makes the
			// dictionary enumerator throw.
			foreach (var item in this.items)
			{
				yield return item.Value;
			}
		}

		/// <summary>
		/// 返回键值对
		/// </summary>
		/// <returns></returns>
		public IEnumerable<(System.Int32 rowIndex, System.Int32 columnIndex, TableCellBorderStyleInfo styleInfo)> GetValues()
		{
			foreach (var item in this.items)
			{
				var indexInfo = GetRowIndexAndColumnIndex(item.Key);
				yield return (indexInfo.rowIndex, indexInfo.columnIndex, item.Value);
			}
		}


		/// <summary>
		/// 克隆
		/// </summary>
		/// <returns></returns>
		public TableCellBorderStyleInfoCollection Clone()
		{
			// The copy holds the result of each value's Clone under the same key, not the original
			// references.
			return new(this.items);
			}

		/// <summary>
		/// 判断两个集合是否相等
		/// </summary>
		/// <param name="other"></param>
		/// <returns></returns>
		public bool Equals(TableCellBorderStyleInfoCollection other)
		{
			// When the counts differ, each collection is walked against the other one.
			// Cells missing from either one only count as a difference if they have a border.
			var otherCount = other.Count;
			if (otherCount > this.Count)
				return CompareCollection(other.items, items) && CompareCollection(items, other.items);
			else if (otherCount < this.Count)
				return CompareCollection(items, other.items) && CompareCollection(other.items, items);

			// This branch makes no allowance for borderless cells. Take A with (0,0) and (0,1),
			// and B with (0,0) and (1,1). They are unequal even if (0,1) and (1,1) have no border,
			// because the second key-sorted pairs have different keys.
			var comparer = new TableCellBorderStyleInfoCollectionItemEqualityComparer();
			// With equal counts, pairs are compared in key order, and each position must
			// match in both key and value.
			return this.items.OrderBy(p => p.Key).SequenceEqual(other.items.OrderBy(p => p.Key), comparer);
		}

		/// <summary>
		/// Every source entry must be matched in dest. A shared key needs Equals, called on the
		/// dest value, to return true. A key that dest lacks is tolerated only when its entry has
		/// no border.
		/// </summary>
		private bool CompareCollection(Dictionary<ulong, TableCellBorderStyleInfo> source, Dictionary<ulong, TableCellBorderStyleInfo> dest)
		{
			foreach (var item in source)
			{
				if (dest.ContainsKey(item.Key))
				{
					if (!dest[item.Key].Equals(item.Value))
						return false;

					continue;
				}

				// 存在边框
				if (item.Value.HasBorder)
					return false;
			}

			return true;
		}


		/// <summary>
		/// Used by Clone. The source keys are already unique, so Add cannot collide.
		/// </summary>
		private TableCellBorderStyleInfoCollection(Dictionary<ulong, TableCellBorderStyleInfo> keyValues)
		{
			foreach (var item in keyValues)
			{
				this.items.Add(item.Key, item.Value.Clone());
			}
		}
	#endregion

		#region 公开索引器

		/// <summary>
		/// 获取索引值
		/// </summary>
		/// <param name="rowIndex"></param>
		/// <param name="columnIndex"></param>
		/// <returns></returns>
		public TableCellBorderStyleInfo this[System.Int32 rowIndex, System.Int32 columnIndex]
		{
			get
			{
				// A cell with no entry reads as null instead of throwing.
				if (this.items.TryGetValue(CreateKey(rowIndex, columnIndex), out var value))
					return value;

				return null;
			}
			set
			{
				// Null is refused here. Writing to an existing cell replaces its entry, and
				// writing to a new cell adds one.
				if (value is null)
					throw new ArgumentNullException(nameof(value));

				this.items[CreateKey(rowIndex, columnIndex)] = value;
			}
		}
		#endregion
		/// <summary>
		/// Used on key-sorted pairs when counts are equal. A pair matches only when both its packed
		/// key and its value, checked by CommonEqualityComparer, are equal.
		/// </summary>
		private class TableCellBorderStyleInfoCollectionItemEqualityComparer : CommonEqualityComparerBase<KeyValuePair<ulong, TableCellBorderStyleInfo>>
		{
			protected override System.Boolean EqualityComparer(System.Collections.Generic.KeyValuePair<System.UInt64, TableCellBorderStyleInfo> objectA, System.Collections.Generic.KeyValuePair<System.UInt64, TableCellBorderStyleInfo> objectB)
			{
				if (objectA.Key != objectB.Key)
					return false;

				var comparer = new CommonEqualityComparer<TableCellBorderStyleInfo>();
				if (comparer.Equals(objectA.Value, objectB.Value))
					return true;

				return false;
			}
		}
}
