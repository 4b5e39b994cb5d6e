/*
 * A value type describing a caret position as a character offset plus whether it sits at the start
 * of a line or a paragraph. The setters chain: an offset of -1 forces IsAtParagraphStart, and
 * setting IsAtParagraphStart to true forces IsAtLineStart. Through the properties, both flags are
 * therefore true whenever the offset is -1. Default is offset -1 at paragraph and line start, and
 * Invalid is offset -2 with both flags false.
 */
using System;

namespace Sytazo.Windows.TextEditorPlus.Document
{
	/// <summary>
	///     光标偏移
	/// </summary>
	public struct CaretOffset
	{
		private int _offset;
		private bool _isAtParagraphStart;
		private bool _isAtLineStart;

		/// <summary>
		/// Offset is assigned first, and setting it to -1 already turns on both flags, so the two
		/// lines after it only restate them.
		/// </summary>
		private static readonly CaretOffset DefaultOffset = new CaretOffset
		{
			Offset = -1,
			IsAtParagraphStart = true,
			IsAtLineStart = true
		};

		/// <summary>
		///     默认
		/// </summary>
		public static CaretOffset Default => CaretOffset.DefaultOffset;
		/// <summary>
		///     Offset 为 -2 表示不可用
		/// </summary>
		public static readonly CaretOffset Invalid = new CaretOffset
		{
			Offset = -2
		};

		/// <summary>
		///     偏移位置
		/// </summary>
		public int Offset
		{
			get => _offset;
			set
			{
				_offset = value;
				if (_offset == -1) IsAtParagraphStart = true;
			}
		}

		/// <summary>
		///     是否位于行开始
		/// </summary>
		public bool IsAtLineStart
		{
			readonly get => _isAtLineStart;
			set => _isAtLineStart = value;
		}

		/// <summary>
		///     是否位于段开始
		/// </summary>
		public bool IsAtParagraphStart
		{
			get => _isAtParagraphStart;
			set
			{
				_isAtParagraphStart = value;
				if (_isAtParagraphStart) IsAtLineStart = true;
			}
		}


		/// <summary>
		///     克隆光标偏移
		/// </summary>
		/// <returns></returns>
		public CaretOffset Clone()
		{
			// Order matters here. IsAtParagraphStart is assigned after IsAtLineStart so that its
			// setter can still force line start, and Offset comes last so that -1 can force
			// paragraph start.
			return new CaretOffset
			{
				IsAtLineStart = IsAtLineStart,
				IsAtParagraphStart = IsAtParagraphStart,
				Offset = Offset
			};
		}

		/// <summary>
		///     判断是否相等
		/// </summary>
		/// <param name="other"></param>
		/// <returns></returns>
		public bool Equals(CaretOffset other)
		{
			return Offset == other.Offset
			       && IsAtLineStart == other.IsAtLineStart
			       && IsAtParagraphStart == other.IsAtParagraphStart;
		}

		/// <summary>
		///  判断是否相等
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			switch (obj)
			{
				case CaretOffset offset:
					return Equals(offset);
				default:
					return false;
			}
		}

		/// <summary>
		///  调试文本
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return $"IsAtParagraphStart:{IsAtParagraphStart};IsAtLineStart:{IsAtLineStart};Offset:{Offset}";
		}
		/// <summary>
		///  哈希
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			return HashCode.Combine(Offset, IsAtLineStart, IsAtParagraphStart);
		}

		/// <summary>
		/// == and != compare only Offset and IsAtLineStart. Two offsets that differ only in
		/// IsAtParagraphStart are therefore == but not Equals, so choose the comparison to match
		/// the check you need.
		/// </summary>
		public static bool operator !=(CaretOffset left, CaretOffset right)
		{
			return left.Offset != right.Offset || !(left.IsAtLineStart == right.IsAtLineStart);
		}

		public  static  bool operator ==(CaretOffset left, CaretOffset right)
		{
			return left.Offset == right.Offset && left.IsAtLineStart == right.IsAtLineStart;
		}
	}
}
