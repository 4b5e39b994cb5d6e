/*
 * Holds the rendered state of one text character: its outline geometry, a transform matrix, glyph
 * data, a brush and layout bounds. Setting either the geometry or the matrix only marks a pending
 * correction. The matrix is applied to the geometry lazily, on the next non-empty read of
 * TextGeometry, through GeometryTransformHelper.SetMatrixTransform.
 */
using Sytazo.Windows.TextEditorPlus.Utils;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Windows.TextEditorPlus.Render
{
    /// <summary>
    ///     文本字符的视图
    /// </summary>
    internal class TextCharVisual : ICharVisual
    {
        private Geometry textGeometry;
        private Matrix matrix;
        private bool isNeedCorrectMatrix;

        #region Matrix

        /// <summary>
        ///     Gets or sets the text geometry.
        /// </summary>
        internal Geometry TextGeometry
        {
            get
            {
                // An empty geometry returns Geometry.Empty without applying the matrix and without
                // clearing the pending flag.
                if (textGeometry.IsEmpty())
                {
                    return Geometry.Empty;
                }
                //Geometry 会对矩阵进行复制，因此Matrix会在必要的时候进行修正 CorrectMatrix 。如果不修正，外部查看会显示不正确的数据，但是渲染会是正确的
                CorrectTextGeometry();
                return textGeometry;
            }
            set
            {
                textGeometry = value;
                isNeedCorrectMatrix = true;
            }
        }

        internal TextCharGlyphData GlyphData { get; set; }
        internal Brush Foreground { get; set; }

        internal Matrix Matrix
        {
            get => matrix;
            // The getter returns the stored value, which can differ from the transform on the
            // geometry until TextGeometry is read again.
            set
            {
                matrix = value;
                isNeedCorrectMatrix = true;
            }
        }
        #endregion

        #region CorrectMatrix

        private void CorrectTextGeometry()
        {
            // The flag makes repeated reads cheap: the matrix is applied once after each change of
            // geometry or matrix, not on every read.
            if (isNeedCorrectMatrix)
            {
                UpdateMatrix();
                isNeedCorrectMatrix = false;
            }
        }

        private void UpdateMatrix()
        {
            GeometryTransformHelper.SetMatrixTransform(textGeometry, Matrix);
        }
        #endregion

        #region ICharVisual

        /// <summary>
        /// 边界范围
        /// </summary>
        public Rect Bounds { get; set; }

        /// <summary>
        /// 流动方向
        /// </summary>
        public CharFlowDirection Direction { get; set; } = CharFlowDirection.LeftToRight;

        /// <summary>
        /// 真实的流动方向
        /// </summary>
        public FlowDirection ActualDirection { get; set; }

        /// <summary>
        /// 是否连字
        /// </summary>
        public bool IsIsLigature { get; set; }
        #endregion

        /// <inheritdoc />
        public override string ToString()
        {
            // Shows the character's Unicode value, or "<?>" when the glyph data or its GlyphInfo
            // is missing.
            return GlyphData?.GlyphInfo?.UnicodeChar.ToString() ?? "<?>";
        }
    }
}
