/*
 * Shows draggable handles on a selected shape element's control points and turns a handle drag
 * into an undoable node edit. On load it finds the owning slide and builds one corner per control
 * point. Each corner is placed at its point scaled by the board content scale and tagged with the
 * point's key. Pressing a corner captures the mouse and records the key and start position; moves
 * draw a preview, and release restores the corners and inserts an EditNodeOperation into the
 * board's undo-redo provider. Handles collapse while the slide has more than one selected element.
 * They are repositioned after scale changes, transforms and arrange passes.
 */
using Sytazo.Documents;
using Sytazo.IO.cc;
using Sytazo.Paint.Elements;
using Sytazo.Paint.Operation;
using Sytazo.Paint.Presenters;
using Sytazo.Paint.SelectionBoxs;
using Sytazo.Paint.Shapes;
using Sytazo.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Sytazo.Paint.Shapes
{
    public class ShapeSelectionBox : GeneralSelectionBox, ISelectionTransformStyle, ITransformSensitive
    {
        /// <summary>
        /// True between a corner press and its release; the move and up handlers ignore input at
        /// any other time.
        /// </summary>
        bool _isDeviceDown = false;
        Slide _slide;
        bool _isTranslation;
        /// <summary>
        /// Press position in this box's coordinates, kept as the starting point for the undo entry.
        /// </summary>
        Point _prePoint;
        /// <summary>
        /// One corner per control point, in ControlPoints enumeration order; AddCorner and
        /// UpdateCorner pair corners with points by position.
        /// </summary>
        readonly List<SelectionBoxCorner> _corners = new List<SelectionBoxCorner>();
        /// <summary>
        /// Key of the pressed corner, read from its Tag; stays -1 until the first press.
        /// </summary>
        int _controlIndex = -1;
        /// <summary>
        /// Requires a non-empty selection whose first element is a ShapeElement. First throws on an
        /// empty selection, and the cast throws on any other element type.
        /// </summary>
        private ShapeElement ShapeElement => (ShapeElement)SelectedElements.First();

        public ShapeSelectionBox() : base()
        {
            // Removing before adding keeps at most one registration of the handler.
            this.ContentScaleChanged -= this.ShapeSelectionBox_ContentScaleChanged;
            this.ContentScaleChanged += this.ShapeSelectionBox_ContentScaleChanged;

            // Corners are rebuilt on every load because Unloaded clears them, so their count
            // follows the shape's current control points.
            this.Loaded += (s, e) =>
            {
                if (null == _slide)
                {
                    _slide = Slide.GetSlide(this.ShapeElement);
                }
                this.CreateCorners(ShapeElement.Shape.ControlPoints.Count);
                AddCorner();
                SetControlPointVisible();

                _slide.SelectionChanged -= this.Slide_SelectionChanged;
                _slide.SelectionChanged += this.Slide_SelectionChanged;
            };
            this.Unloaded += (s, e) =>
            {
                // Corners are removed even when no slide was found. Dropping the slide reference
                // makes the next load look it up again.
                ClearCorner();
                if (null == _slide)
                {
                    return;
                }

                _slide.SelectionChanged -= this.Slide_SelectionChanged;
                _slide = null;
            };
        }

        #region Override

        protected override void OnSelectedElementChanged(object sender, EventArgs e)
        {
            base.OnSelectedElementChanged(sender, e);
            var temp = Slide.GetSlide(this.ShapeElement);
            // A null result means the new element is on no slide; the cached slide is then left
            // unchanged.
            if (null == temp)
            {
                return;
            }

            this.SetControlPointVisible();

            _slide = temp;
        }

        void Slide_SelectionChanged(object sender, RoutedCollectionChangedEventArgs<Element> e)
        {
            SetControlPointVisible();
        }

        void SetControlPointVisible()
        {
            if (null == this._slide)
            {
                return;
            }

            // Example: with two selected elements every corner collapses; with one or zero they
            // are shown.
            if (_slide.SelectedElements().Count > 1)
            {
                UpdateControlPointsVisibility(false);
                return;
            }

            UpdateControlPointsVisibility(true);
        }

        void ShapeSelectionBox_ContentScaleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateCorner();
        }

        #endregion

        #region ISelectionTransformStyle Implement

        public void TransformStarted(TransformRoutedEventArgs args)
        {
            // The box turns invisible for the whole transform, and TransformCompleted restores it.
            this.Opacity = 0;
            _isTranslation = args.CurrentBehavior == TransformBehavior.Translate;
        }

        public void TransformDelta(TransformRoutedEventArgs args)
        {
        }

        public void TransformCompleted(TransformRoutedEventArgs args)
        {
            this.Opacity = 1;
            // With a null slide the lifted comparison is false, so the corners are not
            // repositioned.
            if (_slide?.SelectedElements().Count <= 1)
            {
                UpdateCorner();
            }
        }
        #endregion

        #region Corner 

        /// <summary>
        /// Walks control points and corners in step and stops early when there are more points than
        /// corners, so extra points get no handle.
        /// </summary>
        void AddCorner()
        {
            int temp = 0;
            foreach (var item in ShapeElement.Shape.ControlPoints)
            {
                var pt = item.Value;
                if (_corners.Count <= temp)
                {
                    return;
                }

                var rightEnd = GetScalePoint(pt);
                // Corners are aligned top-left, so this translation puts a corner's origin at the
                // scaled point.
                _corners[temp].RenderTransform = new TranslateTransform(rightEnd.X, rightEnd.Y);
                // The Tag holds the control point's key, which OnDeviceDown later casts to int.
                _corners[temp].Tag = item.Key;

                this.Children.Add(_corners[temp]);
                temp++;
            }
        }

        void UpdateControlPointsVisibility(bool visble)
        {
            if (null == _corners)
            {
                return;
            }

            foreach (var corner in _corners)
            {
                corner.Visibility = visble ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Uses the same pairing as AddCorner but only moves and retags existing corners; nothing
        /// is added to Children.
        /// </summary>
        void UpdateCorner()
        {
            int index = 0;
            foreach (var item in ShapeElement.Shape.ControlPoints)
            {
                var pt = item.Value;
                if (_corners.Count <= index)
                {
                    return;
                }

                var adjPt = GetScalePoint(pt);
                _corners[index].RenderTransform = new TranslateTransform(adjPt.X, adjPt.Y);
                _corners[index].Tag = item.Key;
                index++;
            }
        }

        /// <summary>
        /// Example: point (40, 10) at scale 1.5 becomes (60, 15). Point is a struct, so the
        /// caller's value is unchanged.
        /// </summary>
        private Point GetScalePoint(Point pt)
        {
            var sccale = (double)this.GetValue(GeneralSelectionBox.BoardContentScaleProperty);

            pt.X = pt.X * sccale;
            pt.Y = pt.Y * sccale;
            return pt;
        }

        private void ClearCorner()
        {
            // Each corner leaves the visual children before the list is emptied, so no handle
            // stays on screen.
            for (int i = 0; i < _corners.Count; i++)
            {
                this.Children.Remove(_corners[i]);
            }

            _corners.Clear();
        }

        private void CreateCorners(int count)
        {
            // Old corners are removed first, so the list ends up holding exactly count new
            // corners.
            ClearCorner();
            for (int i = 0; i < count; i++)
            {
                var corner = this.GetCorner();
                _corners.Add(corner);
            }
        }

        private SelectionBoxCorner GetCorner()
        {
            var corner = CreateOneCorner();
            RegisterEvent(corner);

            return corner;
        }

        SelectionBoxCorner CreateOneCorner()
        {
            SelectionBoxCorner corner = new SelectionBoxCorner()
            {
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Left,
            };
            (corner.Child as Ellipse).Fill = new SolidColorBrush(Color.FromRgb(246, 171, 0));
            (corner.Child as Ellipse).Stroke = new SolidColorBrush(Color.FromRgb(173, 121, 0));
            corner.Cursor = CursorCreator.Create(CursorStyle.DragNode);
            return corner;
        }

        void RegisterEvent(SelectionBoxCorner corner)
        {
            // Mouse and stylus events feed the same three handlers. Positions are taken relative
            // to this box, matching the scaled coordinates of the corners.
            corner.MouseDown += (s, e) =>
            {
                OnDeviceDown(s, e.GetPosition(this));
            };

            corner.StylusDown += (s, e) =>
            {
                OnDeviceDown(s, e.GetPosition(this));
            };

            corner.MouseMove += (s, e) =>
            {
                OnDeviceMove(e.GetPosition(this));
            };

            corner.StylusMove += (s, e) =>
            {
                OnDeviceMove(e.GetPosition(this));
            };

            corner.MouseUp += (s, e) =>
            {
                OnDeviceUp(e.GetPosition(this));
            };

            corner.StylusUp += (s, e) =>
            {
                OnDeviceUp(e.GetPosition(this));
            };
        }

        void OnDeviceDown(object obj, Point point)
        {
            // Only a Border sender is handled, and its Tag must be the int key that AddCorner set.
            var border = obj as Border;
            if (null == border)
            {
                return;
            }

            // Capture keeps move and up events on this corner even after the pointer leaves it.
            Mouse.Capture(border);
            _controlIndex = (int)border.Tag;
            _isDeviceDown = true;
            this.ShapeElement.Opacity = 0.7;
            _prePoint = point;
            // Corners are hidden by opacity, not collapsed, so they stay in layout during the
            // drag.
            ShowCorners(false);
            // Effects are removed for the drag and set again in OnDeviceUp.
            this.ShapeElement.ElementEffect?.RemoveEffect();
        }

        void OnDeviceMove(Point point)
        {
            if (!_isDeviceDown || _controlIndex == -1)
            {
                return;
            }

            // The preview gets the raw point in this box's coordinates; the content scale is not
            // divided out here.
            this.ShapeElement.DrawPreviewShape(_controlIndex, point);
        }

        void OnDeviceUp(Point point)
        {
            if (!_isDeviceDown || _controlIndex == -1)
            {
                return;
            }

            Mouse.Capture(null);
            _isDeviceDown = false;
            this.ShapeElement.Opacity = 1;
            // Corners are moved to the shape's updated control points before they become visible
            // again.
            UpdateCorner();
            ShowCorners(true);
            this.ShapeElement.ElementEffect?.SetEffect();
            // The undo entry stores the key and the press and release points, both in this box's
            // coordinates.
            InsertUndoRedo(ShapeElement, _controlIndex, _prePoint, point);
        }

        void ShowCorners(bool isShow)
        {
            if (isShow)
            {
                _corners.ForEach(c => c.Opacity = 1);
            }
            else
            {
                _corners.ForEach(c => c.Opacity = 0);
            }
        }

        void InsertUndoRedo(ShapeElement element, int index, Point prePoint, Point curPoint)
        {
            var move = new EditNodeOperation(element, index, prePoint, curPoint);
            // If the slide has no Board ancestor, the null-conditional skips the insert.
            _slide.VisualAncestor<Board>()?.UndoRedoProvider.Insert(move);
        }

        #endregion

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // Corners follow each arrange pass unless several elements are selected, in which case
            // they are collapsed.
            if (_slide != null && _slide.SelectedElements().Count <= 1)
            {
                this.UpdateCorner();
            }

            return base.ArrangeOverride(arrangeBounds);
        }
    }
}
