/*
 * Groups character properties, paragraph properties, an optional vertical text alignment and an
 * optional arranging direction in one plain holder whose accessors pass values through with no
 * validation or change notification.
 */
using System.Windows;

namespace Sytazo.Windows.TextEditorPlus.Document
{
    /// <summary>
    /// 字体属性
    /// </summary>
    public class TextEditorProperty
    {
        /// <summary>
        /// 字符属性
        /// </summary>
        public RunProperty RunProperty
        {
            get => runProperty;
            set => runProperty = value;
        }

        /// <summary>
        /// 段落属性
        /// </summary>
        public ParagraphProperty ParagraphProperty
        {
            get => paragraphProperty;
            set => paragraphProperty = value;
        }

        /// <summary>
        /// 文字上下边距属性
        /// </summary>
        public VerticalAlignment? TextVerticalAlignment
        {
            get => verticalAlignment;
            set => verticalAlignment = value;
        }

        /// <summary>
        /// 文字排版方向
        /// </summary>
        public ArrangingType? ArrangingType
        {
            get => arrangingType;
            set => arrangingType = value;
        }

        #region 私有成员变量

        /// <summary>
        /// All four start unset: the two property objects are null and the two nullable enums have
        /// no value until assigned.
        /// </summary>
        private RunProperty runProperty;
        private ParagraphProperty paragraphProperty;
        private VerticalAlignment? verticalAlignment;
        private ArrangingType? arrangingType;

        #endregion
    }
}
