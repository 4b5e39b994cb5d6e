using System.Windows;

namespace Sytazo.Paint
{
    /// <summary>
    /// Usage-tracking event names. The string values are what gets recorded, so renaming a value
    /// changes the recorded event while renaming a constant does not.
    /// </summary>
    internal static class PaintEvents
    {
        /// <summary>
        /// 元素-表格-单元格-遮罩
        /// </summary>
        public const string ElementTableCellMask = "Element_Table_Cell_Mask";
        /// <summary>
        /// 元素-表格-单元格-解除遮罩
        /// </summary>
        public const string ElementTableCellUnMask = "Element_Table_Cell_UnMask";
        /// <summary>
        /// 元素-表格-单元格-遮罩-点击
        /// </summary>
        public const string ElementTableCellMaskClick = "Element_Table_Cell_Mask_Click";
        /// <summary>
        /// 元素-表格-单元格-顺序调整
        /// </summary>
        public const string ElementTableSort = "Element_Table_Sort";
        /// <summary>
        /// 元素-表格-属性-插入
        /// </summary>
        public const string ElementTableAttributeInsert = "Element_Table_Attribute_Insert";
        /// <summary>
        /// 元素-表格-属性-删除
        /// </summary>
        public const string ElementTableAttributeDelete = "Element_Table_Attribute_Delete";
        /// <summary>
        /// 元素-表格-属性-合并
        /// </summary>
        public const string ElementTableAttributeMerge = "Element_Table_Attribute_Merge";
        /// <summary>
        /// 元素-表格-属性-拆分
        /// </summary>
        public const string ElementTableAttributeUnMerge = "Element_Table_Attribute_UnMerge";
        /// <summary>
        /// 元素-表单-增加方案-增加
        /// </summary>
        public const string ElementFormIncreaseClick = "Element_Form_Increase_Click";
        /// <summary>
        /// 元素-表单-新建表格-确定
        /// </summary>
        public const string ElementFormAddFormClick = "Element_Form_AddForm_Click";
        /// <summary>
        /// 元素-表单-新建表格-取消
        /// </summary>
        public const string ElementFormAddFormCancel = "Element_Form_AddForm_Cancel";

        /// <summary>
        /// 元素-表单-统计
        /// </summary>
        public const string ElementFormTotalSelectionClick = "Element_Form_TotalSelection_Click";
    }
}
