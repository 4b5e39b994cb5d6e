/*
 * Applies a transform gesture to a group of unlocked elements. StartTransform snapshots two
 * things: the group's bounds and angle, and each element's start bounds, rotation, and
 * render-transform scale and angle. The PerformTransform overloads use only that snapshot, and
 * only to compute DesiredBounds and DesiredRotation. Apply then writes to the elements, branching
 * on the behavior captured at start: translation moves each element in its own rotated, scaled
 * frame, rotation adds the angle delta to each element, and scaling maps each element
 * proportionally into the final bounds. CompleteTransform drops the snapshot, after which Apply
 * does nothing.
 */
using Sytazo.Paint.Actions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint
{
    public sealed class ElementsTransformer : ITransformAdapter
    {
        /* ---------------------------------------------- 字段与私有属性 -*/

        /// <summary>
        /// 正在进行的变换的行为
        /// </summary>
        private TransformBehavior _behavior;
        /// <summary>
        /// 正在进行的变换的起始矩形区域
        /// </summary>
        private Rect _originBounds;
        /// <summary>
        /// 正在进行的变换的起始角度
        /// </summary>
        private double _originAngle;
        /// <summary>
        /// 正在进行的变换的，各个元素的起始缩放比例及角度
        /// </summary>
        private Dictionary<Element, Tuple<Vector, double>> _originTransformDictionary;
        /// <summary>
        /// Per-element start Bounds (Item1) and Rotation (Item2). Apply always maps from these, so
        /// repeated Apply calls during one gesture never compound.
        /// </summary>
        private Dictionary<Element, Tuple<Rect, double>> _transformingElementsDictionary;

        /* ---------------------------------------------- 构造函数 */

        /// <summary>
        /// 创建变换对象，已锁定的元素不参与变换
        /// </summary>
        /// <param name="container"></param>
        /// <param name="elements"></param>
        public ElementsTransformer(DependencyObject container, IList<Element> elements)
        {
            Container = container;
            // Locked elements are dropped. When none is locked, the passed list itself is stored,
            // so later changes to that list show up in Elements.
            Elements = elements.Any(x => x.GetIsLocked())
                ? elements.Where(x => !x.GetIsLocked()).ToArray()
                : elements;
        }

        /* ---------------------------------------------- ITransformable 组 属性 */

        /// <summary>
        /// 获取与当前对象对应的容器
        /// </summary>
        internal DependencyObject Container { get; }
        /// <summary>
        /// 获取与当前对象对应的所有元素
        /// </summary>
        public IList<Element> Elements { get; }
        /// <summary>
        /// 当前矩形区域，即元素的矩形区域之和
        /// </summary>
        public Rect Bounds => Elements.Count == 1 ? Elements[0].Bounds : Elements.TransformedBounds();
        /// <summary>
        /// 当前角度，多个元素时，总是为 0
        /// </summary>
        public double Rotation => Elements.Count == 1 ? Elements[0].Rotation : 0.0;
        /// <summary>
        /// 要应用到元素上的矩形范围
        /// </summary>
        public Rect DesiredBounds { get; private set; }
        /// <summary>
        /// 要应用到元素上的角度
        /// </summary>
        public double DesiredRotation { get; private set; }

        /* ---------------------------------------------- ITransformable 组 方法 */

        /// <summary>
        /// 开始变换
        /// </summary>
        /// <param name="args"></param>
        public void StartTransform(TransformRoutedEventArgs args)
        {
            // Uses the live group Bounds and Rotation as the origin: a single element's own bounds
            // and angle, or angle 0 for several elements.
            StartTransform(Bounds, Rotation, args);
        }

        internal void StartTransform(Rect originBounds, double originAngle, TransformRoutedEventArgs args)
        {
            // Apply switches on this captured behavior, not on whichever PerformTransform overload
            // was called.
            _behavior = args.PrimaryBehavior;
            _originBounds = originBounds;
            _originAngle = originAngle;

            // ToDictionary throws if Elements holds the same element twice.
            _transformingElementsDictionary = Elements.ToDictionary(e => e, e => new Tuple<Rect, double>(e.Bounds, e.Rotation));
            // GetTransform splits each render-transform matrix into scale factors and an angle,
            // which ApplyForTranslation uses to map screen offsets into element space.
            _originTransformDictionary = Elements.ToDictionary(x => x, x => GetTransform(x.RenderTransform.Value));
        }

        /// <summary>
        /// 结束变换
        /// </summary>
        /// <param name="args"></param>
        public void CompleteTransform(TransformRoutedEventArgs args)
        {
            // Clearing these makes any later Apply return at its null check until the next
            // StartTransform.
            _transformingElementsDictionary = null;
            _originTransformDictionary = null;
        }


        /// <summary>
        /// 以指定增益执行变换
        /// </summary>
        /// <param name="targetBounds"></param>
        /// <param name="args"></param>
        public void PerformTransform(Rect targetBounds, object[] args)
        {
            DesiredBounds = targetBounds;
            // The rotation stays at the start angle; resizing never rotates.
            DesiredRotation = _originAngle;
        }

        /// <summary>
        /// 以指定增益执行变换
        /// </summary>
        /// <param name="movedOffset"></param>
        /// <param name="args"></param>
        public void PerformTransform(Vector movedOffset, object[] args)
        {
            var offset = movedOffset;
            // The offset is applied to the origin bounds, not the last desired value, so each call
            // carries the total drag since start.
            var finalBounds = _originBounds;
            finalBounds.Offset(offset);

            DesiredBounds = finalBounds;
            DesiredRotation = _originAngle;
        }

        /// <summary>
        /// 以指定增益执行变换
        /// </summary>
        /// <param name="angle"></param>
        /// <param name="args"></param>
        public void PerformTransform(double angle, object[] args)
        {
            // The angle is likewise a total since start: origin 30 and angle 15 give 45, whatever
            // earlier calls asked for.
            var finalAngle = _originAngle + angle;

            DesiredBounds = _originBounds;
            DesiredRotation = finalAngle;
        }

        /* ---------------------------------------------- ITransformAdapter 组 方法 */


        public void Apply(Rect finalBounds, double finalRotation)
        {
            if (_originTransformDictionary == null)
                return;

            var originBounds = _originBounds;
            // Translation uses only the location difference; the final size is ignored for that
            // behavior.
            var offset = finalBounds.Location - originBounds.Location;
            var angle = finalRotation;

            switch (_behavior)
            {
                case TransformBehavior.Translate:
                    {
                        ApplyForTranslation(offset);
                        break;
                    }
                case TransformBehavior.Rotate:
                    {
                        foreach (var element in Elements)
                        {
                            // The target rotation is the element's start rotation plus the group's
                            // angle delta; subtracting its current rotation gives the amount
                            // passed to RotateAtOrigin. Example: start 30, group 0 to 45, current
                            // 50 gives 30 + 45 - 50 = 25, which reaches 75.
                            var rotated = _transformingElementsDictionary[element].Item2 + (angle - _originAngle) - element.Rotation;

                            ElementExtensions.RotateAtOrigin(element, rotated);
                        }
                        break;
                    }
                case TransformBehavior.ScaleLeftCenter:
                case TransformBehavior.ScaleTopLeft:
                case TransformBehavior.ScaleTopCenter:
                case TransformBehavior.ScaleTopRight:
                case TransformBehavior.ScaleRightCenter:
                case TransformBehavior.ScaleBottomRight:
                case TransformBehavior.ScaleBottomCenter:
                case TransformBehavior.ScaleBottomLeft:
                case TransformBehavior.Manipulate:
                case TransformBehavior.Manual:
                    {
                        foreach (var element in Elements)
                        {
                            var originNotAngleBound = _transformingElementsDictionary[element].Item1;
                            // Expresses the element's start bounds as fractions of the group's
                            // start bounds, then maps them into the final bounds. Example: group
                            // (0,0,100,100) and element (25,50,50,25) give rates
                            // (0.25,0.5,0.5,0.25); final (10,10,200,100) then yields
                            // (60,60,100,25).
                            var offsetRate = new Rect((originNotAngleBound.X - originBounds.X) / originBounds.Width,
                                (originNotAngleBound.Y - originBounds.Y) / originBounds.Height,
                                originNotAngleBound.Width / originBounds.Width,
                                originNotAngleBound.Height / originBounds.Height);
                            var finalNotAngleBound = new Rect(finalBounds.X + finalBounds.Width * offsetRate.X,
                                finalBounds.Y + finalBounds.Height * offsetRate.Y,
                                finalBounds.Width * offsetRate.Width,
                                finalBounds.Height * offsetRate.Height);

                            // A near-zero group width makes the width rates divide by zero, so the
                            // element keeps its start X and width. A near-zero element width keeps
                            // that start width but takes the mapped X.
                            if (Mathematics.Nearly.Equals(originBounds.Width, 0))
                                finalNotAngleBound = new Rect(originNotAngleBound.X, finalNotAngleBound.Y,
                                    originNotAngleBound.Width, finalNotAngleBound.Height);
                            else if (Mathematics.Nearly.Equals(originNotAngleBound.Width, 0))
                                finalNotAngleBound = new Rect(finalNotAngleBound.X, finalNotAngleBound.Y,
                                    originNotAngleBound.Width, finalNotAngleBound.Height);

                            // Same rule for heights and Y.
                            if (Mathematics.Nearly.Equals(originBounds.Height, 0))
                                finalNotAngleBound = new Rect(finalNotAngleBound.X, originNotAngleBound.Y,
                                    finalNotAngleBound.Width, originNotAngleBound.Height);
                            else if (Mathematics.Nearly.Equals(originNotAngleBound.Height, 0))
                                finalNotAngleBound = new Rect(finalNotAngleBound.X, finalNotAngleBound.Y,
                                    finalNotAngleBound.Width, originNotAngleBound.Height);

                            element.Bounds = finalNotAngleBound;
                        }
                        break;
                    }
                // Secondary, and any behavior not listed in this switch, leaves elements
                // unchanged.
                case TransformBehavior.Secondary:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Moves each element from its start bounds by the screen offset expressed in its own
        /// frame. The offset is rotated by the angle found in its start render transform, then
        /// divided by that transform's scale. Example: scale (2,2), angle 0 and offset (10,0) move
        /// Bounds by (5,0).
        /// </summary>
        private void ApplyForTranslation(Vector offset)
        {
            foreach (var element in Elements)
            {
                var transform = _originTransformDictionary[element];
                var unrotateMatrix = Matrix.Identity;
                unrotateMatrix.Rotate(transform.Item2);
                var offsetTransform = unrotateMatrix.Transform(offset);
                offsetTransform = new Vector(offsetTransform.X / transform.Item1.X, offsetTransform.Y / transform.Item1.Y);
                var originNotAngleBound = _transformingElementsDictionary[element].Item1;
                originNotAngleBound.Offset(offsetTransform);
                element.Bounds = originNotAngleBound;
            }
        }

        /// <summary>
        /// Finds the angle that turns the matrix's image of (0,1) back onto (0,1), and appends that
        /// rotation to cancel the matrix's own. It then reads the scale as the width and height of
        /// the unit square's transformed bounding box; translation does not change that box's size.
        /// Example: a pure scale (2,3) maps (0,1) to (0,3), giving angle 0 and a 2 by 3 box, so the
        /// result is ((2,3), 0).
        /// </summary>
        private static Tuple<Vector, double> GetTransform(Matrix matrix)
        {
            var vector = new Vector(0, 1); // 初始向量
            var originAngle = Vector.AngleBetween(matrix.Transform(vector), vector);
            matrix.Rotate(originAngle);
            var originBound = new Rect(0, 0, 1, 1);
            var newBound = originBound;
            newBound.Transform(matrix);
            return new Tuple<Vector, double>(new Vector(newBound.Width / originBound.Width, newBound.Height / originBound.Height), originAngle);
        }
    }
}
