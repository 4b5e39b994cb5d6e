/*
 * Event data for one text edit: the offset where it happened and the characters removed and
 * inserted there, with their counts fixed when the object is built. IsFromUndoRedo is the only
 * mutable member, so the code raising the event can mark a change replayed by undo or redo.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace Sytazo.Windows.TextEditorPlus.Document
{
	/// <summary>
	///     字符文本变化事件
	/// </summary>
	public class CharChangeEventArgs : EventArgs
	{
		private bool _isFromUndoRedo;
		private readonly int _offset;
		private readonly int _removeLength;
		private readonly int _insertLength;
		private readonly IReadOnlyList<ICharObject> _removedChars;
		private readonly IReadOnlyList<ICharObject> _insertedChars;

		internal CharChangeEventArgs(int offset, IReadOnlyCollection<ICharObject> removeChars,
			IReadOnlyList<ICharObject> insertChars)
		{
			_offset = offset;
			// ToList copies the removed characters into a new list, while the inserted list keeps
			// the caller's reference. Both lengths come from the counts at construction.
			_removedChars = removeChars.ToList();
			_insertedChars = insertChars;
			_removeLength = removeChars.Count;
			_insertLength = insertChars.Count;
		}

		/// <summary>
		///     是否来源于 Undo/Redo
		/// </summary>
		public bool IsFromUndoRedo
		{
			get => _isFromUndoRedo;
			set => _isFromUndoRedo = value;
		}

		/// <summary>
		///     偏移 offset
		/// </summary>
		public int Offset => _offset;

		/// <summary>
		///     移除的长度
		/// </summary>
		public int RemoveLength => _removeLength;

		/// <summary>
		///     插入的长度
		/// </summary>
		public int InsertLength => _insertLength;

		/// <summary>
		///     移除的字符集
		/// </summary>
		[Obsolete("拼写不对，请使用 RemovedChars 代替")]
		public List<ICharObject> RemoveChars => RemovedChars.ToList();

		/// <summary>
		///     移除的字符集
		/// </summary>
		public IReadOnlyList<ICharObject> RemovedChars => _removedChars;

		/// <summary>
		///     插入的字符集
		/// </summary>
		[Obsolete("拼写不对，请使用 InsertedChars 代替")]
		public List<ICharObject> InsertChars => InsertedChars.ToList();

		/// <summary>
		///     插入的字符集
		/// </summary>
		public IReadOnlyList<ICharObject> InsertedChars => _insertedChars;
	}
}
