/*
 * Code-behind for a table's right-click menu. RefreshMenuItem reads the table's current cell
 * selection and sets which items are visible or enabled. The click handlers then act on that same
 * selection, add undo/redo entries where an operation is returned, and record trace events. Copy,
 * cut and paste go to the cell's text editor when exactly one editable cell is selected, and to
 * the table clipboard otherwise. A tracer is looked up lazily, and only for tables that sit on a
 * slide.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Sytazo.Diagnostics.Trace;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Controls.Texts;
using Sytazo.Paint.Framework.Operations;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.Localization;
using Sytazo.Windows.TextEditorPlus.Editing;
using static Sytazo.Windows.Localization.Lang;
using ApplicationCommands = System.Windows.Input.ApplicationCommands;
using TextEditor = Sytazo.Windows.TextEditorPlus.TextEditor;

namespace Sytazo.Paint.Table
{
	/// <summary>
	/// TableContextMenu.xaml 的交互逻辑
	/// </summary>
	public partial class TableContextMenu
	{
		// 当前的表格
		private readonly ITableElement _table;

		// 每个右键菜单都需要重新修改跟踪数据
		private readonly Lazy<ITracer?> _tracer;

		/// <summary>
		/// The Lazy runs its factory once, so the first access decides for the rest of the menu's
		/// life whether tracing happens; a null result means every Trace call below is skipped.
		/// </summary>
		private ITracer? Tracer => _tracer?.Value;

		/// <summary>
		/// Runs once before the first menu is built, so the cover keys already exist when
		/// SetCoverItemVisibility looks them up with Get.
		/// </summary>
		static TableContextMenu()
		{
			// 遮盖菜单项的文字；与菜单的其他文字一样是中文，放在不变语言下，任何界面语言都能找到
			Sources.Add(new DictionaryLanguageSource
			{
				[CultureInfo.InvariantCulture] = new Dictionary<string, string>
				{
					["Lang.Table.AddCover"] = "遮盖",
					["Lang.Table.RemoveCover"] = "取消遮盖"
				}
			});
		}

		public TableContextMenu(ITableElement table)
		{
			InitializeComponent();
			_table = table;

			// The lookup waits until the first trace, so building the menu itself does no settings
			// work.
			_tracer = new Lazy<ITracer?>(() =>
			{
				if (!table.IsSlideElement)
					// 3.0 表格文本输入框在画板批注中是只读，直接-null
					return null;

				var element = table.ToElement();
				// 3.0 只有幻灯片有跟踪数据
				if (Slide.GetSlide(element) is not { } slide)
					return null;

				// The slide pattern only checks that a slide exists; the tracer itself comes from
				// the element's own TraceSettings.
				return element.GetSettings<TraceSettings>().Tracer;
			});
		}

		#region 右键菜单的填充

		/// <summary>
		/// 右键菜单向表格注册，或者根据表格的选中情况刷新菜单项
		/// </summary>
		public void RefreshMenuItem()
		{
			// 隐藏所有的富文本菜单项
			HyperlinkItem.Visibility = Visibility.Collapsed;
			EditHyperlinkItem.Visibility = Visibility.Collapsed;
			RemoveHyperlinkItem.Visibility = Visibility.Collapsed;
			FormulaItem.Visibility = Visibility.Collapsed;

			var selectLength = _table.SelectedCells.Count;
			SetAddItemVisibility();
			SetCoverItemVisibility();
			SetDeleteRemarkItemVisibility();
			// Hyperlink items are shown only for a single selected cell; with any other count they
			// stay collapsed from the top of this method. The cell's CellEditor is assumed to be
			// non-null.
			if (selectLength == 1)
			{
				var editor = _table.SelectedCells[0].CellEditor!;
				// 修改右键菜单控件的可见性
				SetEditorMenuItem(editor);
			}

			// These use the same CanMerge/CanUnmerge checks that Merge_OnClick and Unmerge_OnClick
			// repeat before acting.
			MergeItem.IsEnabled = _table.TableConfigure.MergeOperation.CanMerge(_table.SelectedCells);
			UnmergeItem.IsEnabled = _table.TableConfigure.MergeOperation.CanUnmerge(_table.SelectedCells);

			// This must run last, because it reads the visibility that the calls above have just
			// set.
			OtherSeparatorVisibility();
		}

		// 控制新增(备注或标注)的菜单项可见性
		private void SetAddItemVisibility()
		{
			var selectLength = _table.SelectedCells.Count;
			if (selectLength == 1)
			{
				var cell = _table.SelectedCells[0];
				if (!cell.CellEditor!.IsEditable)
				{
					// The Add submenu appears only for one cell whose editor is not editable.
					// Cover is enabled when the cell is not yet covered, and remark is enabled
					// when the cell has no remark.
					AddItem.Visibility = Visibility.Visible;
					CoverMenuItem.IsEnabled = selectLength == 1 && !cell.IsErasable;
					RemarkMenuItem.IsEnabled = selectLength == 1 && !cell.HasRemark;
					return;
				}
			}

			AddItem.Visibility = Visibility.Collapsed;
		}

		// 控制遮盖的菜单项可见性
		private void SetCoverItemVisibility()
		{
			var selectLength = _table.SelectedCells.Count;

			// && binds tighter than ||, so the item shows for any multi-cell selection, or for one
			// cell that is already covered. One uncovered cell gets it through the Add submenu
			// instead.
			CoverItem.Visibility = selectLength > 1 || selectLength == 1 && _table.SelectedCells[0].IsErasable
				? Visibility.Visible
				: Visibility.Collapsed;

			// The header follows the toggle in AddCover_OnClick: if any selected cell is covered,
			// the item removes covers. An empty selection reads as "add".
			CoverItem.Header = Get(_table.SelectedCells.Any(x => x.IsErasable) ? "Lang.Table.RemoveCover" : "Lang.Table.AddCover");
		}

		// 控制删除备注的菜单项可见性
		private void SetDeleteRemarkItemVisibility()
		{
			if (_table.SelectedCells.Count == 1)
			{
				var cell = _table.SelectedCells[0];
				// Deleting a remark is offered only for one non-editing cell that has a remark.
				if (cell.HasRemark && !cell.CellEditor!.IsEditable)
				{
					DeleteRemarkItem.Visibility = Visibility.Visible;
					return;
				}
			}

			DeleteRemarkItem.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// 右键菜单的图层与功能无关(备注、遮盖、公式)不显示
		/// </summary>
		private void OtherSeparatorVisibility()
		{
			var isRemark = DeleteRemarkItem.Visibility == Visibility.Visible;
			var isCover = CoverItem.Visibility == Visibility.Visible;
			var isFormula = FormulaItem.Visibility == Visibility.Visible;
			var isHyperlink = HyperlinkItem.Visibility == Visibility.Visible;
			var isEditHyperlink = EditHyperlinkItem.Visibility == Visibility.Visible;
			var isRemoveHyperlink = RemoveHyperlinkItem.Visibility == Visibility.Visible;

			// The separator is shown if at least one item in its group is visible.
			var isVisibility = isRemark || isCover || isHyperlink ||
			                   isEditHyperlink || isRemoveHyperlink || isFormula;

			OtherSeparator.Visibility = isVisibility ? Visibility.Visible : Visibility.Collapsed;
		}

		/// <summary>
		/// 显示所有通用菜单项
		/// </summary>  
		public void SetCommonMenuItem()
		{
			// Collapses the merge, cover, delete, add and remark items together with their
			// separators; any item not listed here is left in its current state.
			MergeSeparator.Visibility = Visibility.Collapsed;
			MergeItem.Visibility = Visibility.Collapsed;
			UnmergeItem.Visibility = Visibility.Collapsed;
			OtherSeparator.Visibility = Visibility.Collapsed;
			CoverItem.Visibility = Visibility.Collapsed;
			DeleteSeparator.Visibility = Visibility.Collapsed;
			DeleteTableItem.Visibility = Visibility.Collapsed;
			AddItem.Visibility = Visibility.Collapsed;
			DeleteRemarkItem.Visibility = Visibility.Collapsed;
		}

		// 设置编辑器菜单项的可见性
		private void SetEditorMenuItem(TextEditor editor)
		{
			// 只有编辑器有将只读的超链接单元格编辑的能力，才显示超链接功能的菜单，否则将全部选项隐藏
			if (!editor.CurrentFeature
			           .HasFeature(Sytazo.Windows.TextEditorPlus.Document.Features.ChangeHyperlinkReadOnlyFeature))
			{
				return;
			}

			// 判断是否能添加(原先为空)
			if (editor.HyperlinkOperator.CanAddHyperlink())
			{
				HyperlinkItem.Visibility = Visibility.Visible;
			}

			// The three checks are independent, so the add, edit and remove items can all be
			// visible at once.
			if (editor.HyperlinkOperator.CanEditHyperlink())
			{
				EditHyperlinkItem.Visibility = Visibility.Visible;
			}

			if (editor.HyperlinkOperator.CanRemoveHyperlink())
			{
				RemoveHyperlinkItem.Visibility = Visibility.Visible;
			}
		}

		#endregion

		#region 右键菜单事件

		#region 富文本

		private void Copy_OnClick(object sender, RoutedEventArgs e)
		{
			if (_table.SelectedCells == null)
				throw new InvalidOperationException("请确保单元格列表不为null");

			// Only the first selected cell's editor is checked; if there is no cell or no editor,
			// nothing is copied.
			var editor = _table.SelectedCells.FirstOrDefault()?.CellEditor;
			if (editor == null)
				return;

			// Text copy happens only for one editable cell with a non-empty selection; for
			// example, two selected cells fall through to copying cells through the table
			// clipboard.
			if (_table.SelectedCells.Count == 1 && editor.IsEditable &&
			    editor.Selection.IsEmpty == false)
			{
				ApplicationCommands.Copy.Execute(null, editor.TextArea);
				return;
			}

			_table.TableConfigure.TableClipboard.TryCopy();
		}

		private void Cut_OnClick(object sender, RoutedEventArgs e)
		{
			if (_table.SelectedCells == null)
				throw new InvalidOperationException("请确保单元格列表不为null");
			// Same rule as copy, but the editor is read directly from SelectedCells[0].
			if (_table.SelectedCells.Count == 1 && _table.SelectedCells[0].CellEditor!.IsEditable &&
			    !_table.SelectedCells[0].CellEditor!.Selection.IsEmpty)
			{
				ApplicationCommands.Cut.Execute(null, _table.SelectedCells[0].CellEditor!.TextArea);
				return;
			}

			_table.TableConfigure.TableClipboard.TryCut();
		}


		private void Paste_OnClick(object sender, RoutedEventArgs e)
		{
			if (_table.SelectedCells == null)
				throw new InvalidOperationException("请确保单元格列表不为null");
			// Unlike copy and cut, paste into the editor needs no text selection; the editor only
			// has to be editable.
			if (_table.SelectedCells.Count == 1 && _table.SelectedCells[0].CellEditor!.IsEditable)
			{
				ApplicationCommands.Paste.Execute(null, _table.SelectedCells[0].CellEditor!.TextArea);
				return;
			}

			_table.TableConfigure.TableClipboard.TryPaste();
		}

		#endregion

		#region 行列

		// 删除当前行
		private void DeleteRow_OnClick(object sender, RoutedEventArgs e)
		{
			var operation = _table.DeleteRow();
			// A null operation means no row was deleted, so neither an undo entry nor a trace is
			// recorded.
			if (operation == null)
				return;
			_table.GetUndoRedo()?.Insert(operation);
			Tracer?.Trace("Element_Table_Attribute_Delete", "删除此行");
		}

		// 删除当前列
		private void DeleteColumn_OnClick(object sender, RoutedEventArgs e)
		{
			// 行被删除到没有的时候，会删除此表格
			var operation = _table.DeleteColumn();
			// The trace is recorded whether or not an operation came back.
			if (operation != null)
				_table.GetUndoRedo()?.Insert(operation);
			Tracer?.Trace("Element_Table_Attribute_Delete", "删除此列");
		}

		// 删除此表格
		private void DeleteTable_OnClick(object sender, RoutedEventArgs e)
		{
			// No undo entry or trace is added here; removal is left to RemoveSelfSmartly.
			_table.RemoveSelfSmartly();
		}


		// 上方插入一行
		private void InsertTopRow_OnClick(object sender, RoutedEventArgs e)
		{
			// The returned operation is put straight onto the undo stack without a null check;
			// GetUndoRedo itself may be null.
			var operation = _table.InsertRow(CellPosition.Top);
			_table.GetUndoRedo()?.Insert(operation);
			Tracer?.Trace("Element_Table_Attribute_Insert", "上方插入行");
		}

		// 下方插入一行
		private void InsertBottomRow_OnClick(object sender, RoutedEventArgs e)
		{
			var operation = _table.InsertRow(CellPosition.Bottom);
			_table.GetUndoRedo()?.Insert(operation);
			Tracer?.Trace("Element_Table_Attribute_Insert", "下方插入行");
		}

		// 左侧插入列
		private void InsertLeftColumn_OnClick(object sender, RoutedEventArgs e)
		{
			var operation = _table.InsertColumn(CellPosition.Left);
			_table.GetUndoRedo()?.Insert(operation);
			Tracer?.Trace("Element_Table_Attribute_Insert", "左侧插入列");
		}

		// 右侧插入列
		private void InsertRightColumn_OnClick(object sender, RoutedEventArgs e)
		{
			var operation = _table.InsertColumn(CellPosition.Right);
			_table.GetUndoRedo()?.Insert(operation);
			Tracer?.Trace("Element_Table_Attribute_Insert", "右侧插入列");
		}

		#endregion

		#region 合并

		// 合并
		private void Merge_OnClick(object sender, RoutedEventArgs e)
		{
			// Checks again at click time, so the merge operation is only called for a selection it
			// accepts.
			if (!_table.TableConfigure.MergeOperation.CanMerge(_table.SelectedCells))
				return;

			// This call records its own undo entry, unlike Unmerge_OnClick, which builds one here.
			_table.MergeCellWithUndoRedo(_table.SelectedCells);
			Tracer?.Trace("Element_Table_Attribute_Merge");
		}

		// 取消合并
		private void Unmerge_OnClick(object sender, RoutedEventArgs e)
		{
			if (!_table.TableConfigure.MergeOperation.CanUnmerge(_table.SelectedCells))
				return;

			// The undo entry is built and inserted before the cells are split, so it receives the
			// selection while it is still merged.
			var undoRedo = new UnmergeOperation(_table, _table.SelectedCells);
			_table.GetUndoRedo()?.Insert(undoRedo);
			// 切分合并项
			_table.SelectedCells.ToList().ForEach(x => { _table.TableConfigure.MergeOperation.UnmergeCell(x); });
			Tracer?.Trace("Element_Table_Attribute_UnMerge");
		}

		#endregion

		#region 遮盖

		private void AddCover_OnClick(object sender, RoutedEventArgs e)
		{
			// Toggle: if any cell is covered, only the covered cells are uncovered; otherwise
			// every selected cell is covered. For example, with A covered and B not, only A
			// changes.
			var isErased = _table.SelectedCells.Any(x => x.IsErasable);
			var specifiedCell = _table.SelectedCells.Where(x => x.IsErasable == isErased).ToList();
			specifiedCell.ForEach(x => x.IsErasable = !isErased);
			// The cast requires the table to be an Element.
			var slide = Slide.GetSlide((Element)_table);
			// The undo entry holds only the cells that actually changed.
			_table.GetUndoRedo()?.Insert(new SetErasedOperation(slide, specifiedCell));
			Tracer?.Trace(isErased ? "Element_Table_Cell_UnMask" : "Element_Table_Cell_Mask");
		}

		#endregion

		#region 超链接

		// 添加超链接项
		private void HyperlinkItem_OnClick(object sender, RoutedEventArgs e)
		{
			// The hyperlink handlers act only on the first selected cell and do nothing when the
			// selection is empty.
			if (_table.SelectedCells.Count < 1)
				return;
			var editor = _table.SelectedCells[0].CellEditor!;
			editor.HyperlinkOperator.RequestAddHyperlink();
		}

		// 修改超链接项
		private void EditHyperlinkItem_OnClick(object sender, RoutedEventArgs e)
		{
			if (_table.SelectedCells.Count < 1)
				return;
			var editor = _table.SelectedCells[0].CellEditor!;
			editor.HyperlinkOperator.ReqeustEditHyperlink();
		}

		// 清除超链接格式
		private void RemoveHyperlinkItem_OnClick(object sender, RoutedEventArgs e)
		{
			if (_table.SelectedCells.Count < 1)
				return;

			var cell = _table.SelectedCells[0];
			var editor = cell.CellEditor!;
			// The routed command runs against the editor's TextArea, the same target the clipboard
			// commands use.
			SetFormatCommands.RemoveHyperlinkCommand.Execute(null, editor.TextArea);
		}

		#endregion

		#region 备注

		//插入备注
		private void RemarkMenuItem_OnClick(object sender, RoutedEventArgs e)
		{
			if (_table.SelectedCells.Count < 1)
				return;

			var cell = _table.SelectedCells[0];
			// Only the first selected cell gets the remark; RefreshMenuItem enables this item only
			// for a one-cell selection.
			cell.InsertRemark();
			Tracer?.Trace("Element_Form_AddForm_Click");
		}

		//删除备注
		private void DeleteRemarkItem_OnClick(object sender, RoutedEventArgs e)
		{
			if (_table.SelectedCells.Count < 1)
				return;

			var cell = _table.SelectedCells[0];
			cell.DeleteRemark();
			Tracer?.Trace("Element_Form_AddForm_Cancel");
		}

		#endregion

		#endregion
	}
}
