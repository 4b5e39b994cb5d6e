/*
 * Carries a CharChangeEventArgs through WPF routed events. Each constructor copies the offset, the
 * removed and inserted character lists and the undo/redo flag from the plain event args, and the
 * second also passes an explicit source to RoutedEventArgs. The lists are shared by reference with
 * the plain args, while the lengths and IsFromUndoRedo become independent settable copies. Setting
 * a length afterwards does not change either list. The obsolete RemoveLength and InsertLength
 * forward to the renamed properties, and InsertChars builds a new list on each read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Sytazo.Windows.TextEditorPlus.Document
{
	/// <summary>
	///		路由字符变化对象
	/// </summary>
	public class CharChangeRoutedEventArgs : RoutedEventArgs
	{
		private bool _isFromUndoRedo;
		private readonly int _offset;
		private int _removedLength;
		private int _insertedLength;
		private readonly IReadOnlyList<ICharObject> _removedChars;
		private readonly IReadOnlyList<ICharObject> _insertedChars;

		/// <summary>
		/// 构造
		/// </summary>
		/// <param name="routedEvent">路由事件</param>
		/// <param name="args">路由事件参数</param>
		public CharChangeRoutedEventArgs(RoutedEvent routedEvent, CharChangeEventArgs args) : base(routedEvent)
		{
			_offset = args.Offset;
			_removedChars = args.RemovedChars;
			_insertedChars = args.InsertedChars;
			// RemoveChars reads the _removedChars field assigned just above, so both list fields
			// must be set before the counts are taken.
			RemovedLength = RemoveChars.Count;
			InsertedLength = InsertedChars.Count;
			IsFromUndoRedo = args.IsFromUndoRedo;
		}

		/// <summary>
		/// 构造
		/// </summary>
		/// <param name="routedEvent">路由事件</param>
		/// <param name="args">路由事件参数</param>
		/// <param name="source">路由事件源</param>
		public CharChangeRoutedEventArgs(RoutedEvent routedEvent, CharChangeEventArgs args,object source) : base(routedEvent,source)
		{
			// Same steps as the first constructor; only the base call differs, by also passing
			// source.
			_offset = args.Offset;
			_removedChars = args.RemovedChars;
			_insertedChars = args.InsertedChars;
			RemovedLength = RemoveChars.Count;
			InsertedLength = InsertedChars.Count;
			IsFromUndoRedo = args.IsFromUndoRedo;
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
		[Obsolete("拼写错误的属性，请使用RemovedLength代替")]
		public int RemoveLength
		{
			get => RemovedLength;
			set => RemovedLength = value;
		}

		/// <summary>
		/// 移除的长度
		/// </summary>
		public int RemovedLength
		{
			get => _removedLength;
			set => _removedLength = value;
		}
		
		/// <summary>
		///     插入的长度
		/// </summary>
		[Obsolete("拼写错误的属性，请使用InsertedLength代替")]
		public int InsertLength
		{
			get => InsertedLength;
			set => InsertedLength = value;
		}

		/// <summary>
		///     插入的长度
		/// </summary>
		public int InsertedLength
		{
			get => _insertedLength;
			set => _insertedLength = value;
		}

		/// <summary>
		///     移除的字符集
		/// </summary>
		public IReadOnlyList<ICharObject> RemoveChars => _removedChars;

		/// <summary>
		///     插入的字符集
		/// </summary>
		[Obsolete("属性拼写错误，请使用 InsertedChars 代替")]
		public List<ICharObject> InsertChars => InsertedChars.ToList();

		/// <summary>
		///     插入的字符集
		/// </summary>
		public IReadOnlyList<ICharObject> InsertedChars => _insertedChars;
	}
}
