/*
 * Manages an optional remark attached to the cell. The RemarkControl is created lazily by insert
 * or restore and placed in the grid's auto-width first column. Its width reduces the editor width
 * only while it is visible. Inserting a remark needs the cell to be on a slide.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Sytazo.Documents;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Remark;
using Sytazo.Paint.Table.Extensions;
using Sytazo.Windows.TextEditorPlus.Utils;

namespace Sytazo.Paint.Table
{
    //备注相关
    public partial class TableCell
    {
        

        #region 备注
        
        /// <summary>
        /// Inserted at index 2, after the editor and display button, so the cover and selection
        /// rectangle draw above it; the negative right margin pulls it toward the editor.
        /// </summary>
        internal void InitialRemarkControl()
        {
            // 初始化 RemarkControl
            RemarkController = new RemarkControl
            {
                Margin = new Thickness(6, 0, -6, 0), 
                Width=32, Height = 32,
                Visibility = Visibility.Collapsed,
                VerticalAlignment = VerticalAlignment.Center
            };
            CellContainer.Children.Insert(2, RemarkController);
            
            Grid.SetColumn(RemarkController,0);
        }
        
        /// <summary>
        /// 是否存在备注
        /// </summary>
        public bool HasRemark => RemarkController?.HasRemark ?? false;
        /// <summary>
        /// 显示备注信息
        /// GetShowPoint => Cell 左下角  (文字编辑区域) 
        /// </summary>
        /// <returns></returns>
        public Point GetShowPoint()
        {
            // Throws when the cell is not on a slide; otherwise returns the cell's bottom-left
            // corner in slide coordinates.
            var slide = Framework.Slide.GetSlide(this);
            if (slide == null)
            {
                throw new InvalidOperationException("当前元素不在Slide上");
            }
            return TranslatePoint(new Point(0, Height), slide);
        }


        /// <summary>
        /// Recomputes the editor width, which depends on remark visibility, then redraws and raises
        /// ContentChanged with the new text height.
        /// </summary>
        public void OnRefresh()
        {
            CellEditor.Width = CalculateCellEditorWidth;
            CellEditor.ForceRedraw();
            RefreshLayout();
        }
        
        /// <summary>
        /// 插入备注
        /// </summary>
        public void InsertRemark()
        {
            // Creates the controller if needed and uses the cell's plain text as the remark title.
            // GetShowPoint throws when the cell is not on a slide.
            if (RemarkController == null)
            {
                InitialRemarkControl();
            }

            var title = TextContext.ConvertToNormalText(CellEditor.Text);
            RemarkController.CreateOrRestoreRemarkElement(this, GetShowPoint(), 
                Framework.Slide.GetSlide(this), Framework.Board.GetUndoRedoProvider(this));
            RemarkController.SetTitleText(title);
            RemarkController.SetContentIsEditable();
            RemarkController.Remark.ShowAndSelect();
            
            //备注的附加操作需要在备注链接Table之后创建
            //调用Table的备注新增方法进行附加创建
            TableCellAttachedRoutedEventExtension.RaiseAddRemarkEvent(this);

        }

        /// <summary>
        /// 为备注创建附加操作列表
        /// </summary>
        /// <param name="operations"></param>
        public void InsertAttachedOperationOnAddRemark(List<IOperation> operations)
        {
            // Does nothing when no remark exists.
            if (HasRemark)
            {
                RemarkController.InsertAttachedOperationOnAddRemark(operations);
            }
        }

        /// <summary>
        /// 删除备注
        /// </summary>
        public void DeleteRemark()
        {
            if (HasRemark)
            {
                RemarkController.DeleteRemarkElement();
            }
        }
       
        #region Save

        /// <summary>
        /// 设置备注的存储数据
        /// </summary>
        /// <param name="saveInfo"></param>
        /// <returns></returns>
        public void SetRemarkSaveInfo(RemarkSaveInfo saveInfo)
        {
            // Null save info leaves any existing remark untouched; otherwise the controller is
            // created if needed and given the saved data.
            if (saveInfo != null)
            {
                var remarkSaveInfo = saveInfo;
                if (RemarkController == null)
                {
                    InitialRemarkControl();
                }
                RemarkController.SetElementSaveInfo(this,remarkSaveInfo);
            }
        }
        
        
        
        /// <summary>
        /// 获取备注的存储数据
        /// </summary>
        /// <returns></returns>
        public RemarkSaveInfo GetRemarkSaveInfo()
        {
            if (HasRemark)
            {
                return (RemarkSaveInfo)RemarkController.GetElementSaveInfo();
            }
            return null;
        }

        /// <summary>
        /// 从存储数据中恢复一个含备注的元素
        /// </summary>
        /// <param name="saveInfo"></param>
        public IOperation SetRemarkFromSaveInfoWithOperation(RemarkSaveInfo saveInfo)
        {
            // Inserts with a default point, applies the saved data afterwards, and returns the
            // insert operation for the caller's undo handling.
            if (RemarkController == null)
            {
                InitialRemarkControl();
            }

            var operation = RemarkController.InsertWithIOperation(this, default, Framework.Slide.GetSlide(this),
                Framework.Board.GetUndoRedoProvider(this));

            RemarkController.SetElementSaveInfo(saveInfo);
            
            return operation;
        }
        #endregion

        /// <summary>
        /// Returns 0 unless the remark control exists and is visible; otherwise its fixed width of
        /// 32.
        /// </summary>
        public double GetRemarkWidth()
        {
            if (this.RemarkController == null || this.RemarkController.Visibility != Visibility.Visible)
            {
                return 0;
            }
            return this.RemarkController.Width;
        }
        
        public double GetRemarkHeight()
        {
            if (this.RemarkController == null || this.RemarkController.Visibility != Visibility.Visible)
            {
                return 0;
            }
            return this.RemarkController.Height;
        }
        
        #endregion
    }
}
