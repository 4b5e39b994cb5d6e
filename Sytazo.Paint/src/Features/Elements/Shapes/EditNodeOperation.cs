/*
 * Records one move of a node on a shape element so it can be undone and redone. The constructor
 * keeps the element, the node index and the node's point before and after the move. Undo and Redo
 * draw the node at one of those points, set the element's effect again if it has one, and reselect
 * the element on its slide when it is selected.
 */
using System.Windows;
using Sytazo.Documents;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    /// <summary>
    /// 编辑线条节点操作
    /// </summary>
    class EditNodeOperation : IOperation
    {
        /// <summary>
        /// 点序号
        /// </summary>
        private readonly int _index;

        /// <summary>
        /// 操作前点
        /// </summary>
        private readonly Point _prePoint;

        /// <summary>
        /// 操作后点
        /// </summary>
        private readonly Point _curPoint;

        /// <summary>
        /// 当前图形
        /// </summary>
        private readonly ShapeElement _element;

        public EditNodeOperation(ShapeElement shapeElement, int index, Point prePoint, Point curPoint)
        {
            this._element = shapeElement;
            this._index = index;
            this._prePoint = prePoint;
            this._curPoint = curPoint;
        }

        /// <summary>
        /// 撤销
        /// </summary>
        public void Undo()
        {
            // Redraws the shape with node _index at its point from before the edit; Redo does the
            // same with the point from after it.
            _element.DrawPreviewShape(_index, _prePoint);
            if (_element.ElementEffect.HaveEffect)
            {
                _element.ElementEffect.SetEffect();
            }

            // Only a selected element is reselected, so an unselected one gains no selection box.
            if (_element.GetIsSelected())
            {
                RefreshSelectionBox();
            }
        }

        /// <summary>
        /// 重做
        /// </summary>
        public void Redo()
        {
            _element.DrawPreviewShape(_index, _curPoint);
            if (_element.ElementEffect.HaveEffect)
            {
                _element.ElementEffect.SetEffect();
            }

            if (_element.GetIsSelected())
            {
                RefreshSelectionBox();
            }
        }

        private void RefreshSelectionBox()
        {
           // Reselects the element alone on the slide that holds it, so the selection box follows
           // the new outline.
           Slide.GetSlide(this._element).Reselect(new[] { this._element });
        }
    }
}
