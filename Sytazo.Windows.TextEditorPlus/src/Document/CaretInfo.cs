/*
 * Holds the caret's state: its character offset, brush, bounds, row/column arrangement and scale.
 * For offset, brush, bounds and arrangement it raises a change event when a new value differs from
 * the old one. The offset and arrangement setters and both Update methods are internal, so only
 * code in the same assembly moves or restyles the caret, while other code reads the state and
 * subscribes to the events. Brush and bounds updates notify only when the caller passes
 * withNotify, so a caller can store a value silently. The caret width is the system caret width
 * times CaretScale.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Utils;

namespace Sytazo.Windows.TextEditorPlus.Document
{
	/// <summary>
	/// 光标信息
	/// </summary>
	public class CaretInfo
	{
		/// <summary>
		///     CurrentCaretOffset 发生变化时触发
		/// </summary>
		public event ValueChangedEventHandler<CaretOffset> OffsetChanged;

		/// <summary>
		///     Brush 发生变化时触发
		/// </summary>
		public event ValueChangedEventHandler<Brush> BrushChanged;

		/// <summary>
		///     光标排列发生变化
		/// </summary>
		public event ValueChangedEventHandler<ArrangingType> ArrangingTypeChanged;

		/// <summary>
		///     光标边界线发生变化
		/// </summary>
		public event ValueChangedEventHandler<Rect> BoundsChanged;


		/// <summary>
		/// Bounds start as Rect.Empty until the first bounds update. The brush starts black, and
		/// the offset starts at CaretOffset.Default, which is offset -1 at paragraph and line
		/// start.
		/// </summary>
		private Rect _bounds = Rect.Empty;
		private Brush _brush = Brushes.Black;
		private CaretOffset _currentCaretOffset = CaretOffset.Default;
		private ArrangingType _arrangingType;
		private double _caretScale = 1d;
		private bool _isAutoBrush = true;

		/// <summary>
		///     当前字符偏移
		/// </summary>
		public CaretOffset CurrentCaretOffset
		{
			get => _currentCaretOffset;
			internal set
			{
				var oldOffset = _currentCaretOffset;
				_currentCaretOffset = value;

				// The field is written before the comparison, so the value is stored even when it
				// is unchanged. The comparison uses CaretOffset.Equals, which also checks
				// IsAtParagraphStart, unlike the == operator.
				if (!oldOffset.Equals(value)) OffsetChanged?.Invoke(this, new ValueChangeEventArgs<CaretOffset>(oldOffset, value));
			}
		}

		/// <summary>
		///     光标Brush部分
		/// </summary>
		public Brush Brush => _brush;

		/// <summary>
		///     整个光标的边界
		/// </summary>
		public Rect Bounds => _bounds;
		/// <summary>
		///     行、列的排列样式
		/// </summary>
		public ArrangingType ArrangingType
		{
		    get => _arrangingType;
			internal set
			{
				var oldType = _arrangingType;
				_arrangingType = value;
				if (oldType != value) ArrangingTypeChanged?.Invoke(this, new ValueChangeEventArgs<ArrangingType>(oldType, value));
			}
		}

		/// <summary>
		///     当前光标的宽度
		/// </summary>
		public double Weight => SystemCaretWidth * CaretScale;

		/// <summary>
		///     光标缩放比
		/// </summary>
		public double CaretScale
		{
			get => _caretScale;
			set
			{
				// A scale of zero or below would give a zero or negative Weight, so it is
				// rejected. Changing the scale raises no event.
				if (value <= 0d) throw new ArgumentOutOfRangeException(nameof(CaretScale), "光标缩放比必须大于0");
				_caretScale = value;
			}
		}

		/// <summary>
		/// Clamps the system width to at least 1. For example, a system width of 2 with CaretScale
		/// 1.5 gives Weight 3, while a width of 0.5 at the same scale is raised to 1 and gives 1.5.
		/// </summary>
		private double SystemCaretWidth
		{
			get
			{
				if (!(SystemParameters.CaretWidth > 1)) return 1;
				return SystemParameters.CaretWidth;
			}
		}

		public bool IsAutoBrush
		{
			get => _isAutoBrush;
			internal set => _isAutoBrush = value;
		}


		/// <summary>
		///     更新光标画刷
		/// </summary>
		/// <param name="brush">画刷</param>
		/// <param name="withNotify">是否需要通知</param>
		internal void UpdateCaretBrush(Brush brush, bool withNotify = false)
		{
			if (withNotify)
			{
				var newBrush = brush;
				var oldBrush = _brush;
				_brush = newBrush;
				// The event fires only when withNotify is set and the brush differs. Otherwise
				// control falls through to the plain assignment below, which stores the same brush
				// again.
				if (!Converter.AreEquals(oldBrush,newBrush))
				{
					BrushChanged?.Invoke(this, new ValueChangeEventArgs<Brush>(oldBrush, newBrush));
					return;
				}
			}

			_brush = brush;
		}

		/// <summary>
		///     设置光标的边界
		/// </summary>
		/// <param name="bounds">边界</param>
		/// <param name="withNotify">是否需要通知</param>
		internal void UpdateCaretBounds(Rect bounds, bool withNotify = false)
		{
			if (withNotify)
			{
				var newBounds = bounds;
				var oldBounds = _bounds;
				_bounds = newBounds;
				// Uses Rect value inequality, so sending the same rectangle again stores it
				// without raising BoundsChanged.
				if (oldBounds != newBounds)
				{
					BoundsChanged?.Invoke(this, new ValueChangeEventArgs<Rect>(oldBounds, newBounds));
					return;
				}
			}

			_bounds = bounds;
		}
	}
}
