/*
 * Maps a TransformBehavior naming one of the eight scale handles (four corners, four edge centres)
 * to a new instance of the matching subclass of an abstract base. Every other behavior is rejected
 * with an ArgumentException. The subclasses declare no members of their own, so the concrete type
 * returned is what tells the handles apart.
 */
using System;

namespace Sytazo.Paint {
    /// <summary>
    ///     角控制点拖动动作基类型。
    /// </summary>
    internal abstract class SelectionBoxBaseCornerScaleAction {
        #region Factory

        /// <summary>
        /// Each call allocates a new object and nothing is cached, so two calls with the same
        /// behavior give two distinct instances.
        /// </summary>
        internal static SelectionBoxBaseCornerScaleAction Create(TransformBehavior behavior) {
            switch (behavior) {
                // The cases run clockwise around the box, starting at the left edge centre.
                case TransformBehavior.ScaleLeftCenter:   return new SelectionBoxLeftCenterCornerScaleAction();
                case TransformBehavior.ScaleTopLeft:      return new SelectionBoxTopLeftCornerScaleAction();
                case TransformBehavior.ScaleTopCenter:    return new SelectionBoxTopCenterCornerScaleAction();
                case TransformBehavior.ScaleTopRight:     return new SelectionBoxTopRightCornerScaleAction();
                case TransformBehavior.ScaleRightCenter:  return new SelectionBoxRightCenterCornerScaleAction();
                case TransformBehavior.ScaleBottomRight:  return new SelectionBoxBottomRightCornerScaleAction();
                case TransformBehavior.ScaleBottomCenter: return new SelectionBoxBottomCenterCornerScaleAction();
                case TransformBehavior.ScaleBottomLeft:   return new SelectionBoxBottomLeftCornerScaleAction();
                // Translate, Rotate, Manipulate, Manual and any value outside the eight listed
                // cases land here. For example, Create(TransformBehavior.Rotate) throws with the
                // parameter name "behavior".
                default:
                    throw new ArgumentException("角控制点的创建方法只支持角控制点行为。", nameof(behavior));
            }
        }

        #endregion
    }

    /// <summary>
    ///     角控制点拖动动作(TopLeft)。
    /// </summary>
    internal class SelectionBoxTopLeftCornerScaleAction : SelectionBoxBaseCornerScaleAction { }

    /// <summary>
    ///     角控制点拖动动作(BottomLeft)。
    /// </summary>
    internal class SelectionBoxBottomLeftCornerScaleAction : SelectionBoxBaseCornerScaleAction { }

    /// <summary>
    ///     角控制点拖动动作(TopRight)。
    /// </summary>
    internal class SelectionBoxTopRightCornerScaleAction : SelectionBoxBaseCornerScaleAction { }

    /// <summary>
    ///     角控制点拖动动作(BottomRight)。
    /// </summary>
    internal class SelectionBoxBottomRightCornerScaleAction : SelectionBoxBaseCornerScaleAction { }

    /// <summary>
    ///     中心控制点拖动动作(LeftCenter)。
    /// </summary>
    internal class SelectionBoxLeftCenterCornerScaleAction : SelectionBoxBaseCornerScaleAction { }

    /// <summary>
    ///     中心控制点拖动动作(TopCenter)。
    /// </summary>
    internal class SelectionBoxTopCenterCornerScaleAction : SelectionBoxBaseCornerScaleAction { }

    /// <summary>
    ///     中心控制点拖动动作(RightCenter)。
    /// </summary>
    internal class SelectionBoxRightCenterCornerScaleAction : SelectionBoxBaseCornerScaleAction { }

    /// <summary>
    ///     中心控制点拖动动作(BottomCenter)。
    /// </summary>
    internal class SelectionBoxBottomCenterCornerScaleAction : SelectionBoxBaseCornerScaleAction { }
}
