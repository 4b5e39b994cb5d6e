/*
 * Maps each of the eight scale handle behaviors (four corners and four edge centers) to its own
 * action subclass through the static Create factory. Any other TransformBehavior value, such as
 * Rotate, makes Create throw ArgumentException naming the behavior parameter. The subclasses add
 * no members, so an instance carries its meaning only through its runtime type.
 */
using System;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features.SelectionBoxs
{
    internal abstract class SelectionBoxBaseCornerScaleAction
    {
        internal static SelectionBoxBaseCornerScaleAction Create(TransformBehavior behavior)
        {
            // The cases cover only the eight scale behaviors, so a new handle behavior gets an
            // instance here only once it has both its own subclass and a matching case; otherwise
            // it falls to the default and throws.
            switch (behavior)
            {
                case TransformBehavior.ScaleLeftCenter:
                    return new SelectionBoxLeftCenterCornerScaleAction();
                case TransformBehavior.ScaleTopLeft:
                    return new SelectionBoxTopLeftCornerScaleAction();
                case TransformBehavior.ScaleTopCenter:
                    return new SelectionBoxTopCenterCornerScaleAction();
                case TransformBehavior.ScaleTopRight:
                    return new SelectionBoxTopRightCornerScaleAction();
                case TransformBehavior.ScaleRightCenter:
                    return new SelectionBoxRightCenterCornerScaleAction();
                case TransformBehavior.ScaleBottomRight:
                    return new SelectionBoxBottomRightCornerScaleAction();
                case TransformBehavior.ScaleBottomCenter:
                    return new SelectionBoxBottomCenterCornerScaleAction();
                case TransformBehavior.ScaleBottomLeft:
                    return new SelectionBoxBottomLeftCornerScaleAction();
                default:
                    throw new ArgumentException("角控制点的创建方法只支持角控制点行为。", nameof(behavior));
            }
        }

        /// <summary>
        /// The class is abstract and its constructor protected, so outside code obtains an instance
        /// through Create rather than by constructing one.
        /// </summary>
        protected SelectionBoxBaseCornerScaleAction()
        {
        }
    }

    internal class SelectionBoxLeftCenterCornerScaleAction : SelectionBoxBaseCornerScaleAction
    {

    }

    internal class SelectionBoxTopLeftCornerScaleAction : SelectionBoxBaseCornerScaleAction
    {

    }

    internal class SelectionBoxTopCenterCornerScaleAction : SelectionBoxBaseCornerScaleAction
    {

    }

    internal class SelectionBoxTopRightCornerScaleAction : SelectionBoxBaseCornerScaleAction
    {

    }

    internal class SelectionBoxRightCenterCornerScaleAction : SelectionBoxBaseCornerScaleAction
    {

    }

    internal class SelectionBoxBottomRightCornerScaleAction : SelectionBoxBaseCornerScaleAction
    {

    }

    internal class SelectionBoxBottomCenterCornerScaleAction : SelectionBoxBaseCornerScaleAction
    {

    }

    internal class SelectionBoxBottomLeftCornerScaleAction : SelectionBoxBaseCornerScaleAction
    {

    }
}
