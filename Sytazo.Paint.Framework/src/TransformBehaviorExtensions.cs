/*
 * Classifies TransformBehavior values as translation, rotation or scaling, and maps each behavior
 * to the PermittedTransforms value it needs.
 */
namespace Sytazo.Paint.Framework
{
    public static class TransformBehaviorExtensions
    {
        public static bool IsTranslation(this TransformBehavior behavior)
        {
            return behavior == TransformBehavior.Translate;
        }

        public static bool IsRotation(this TransformBehavior behavior)
        {
            return behavior == TransformBehavior.Rotate;
        }

        public static bool IsScaling(this TransformBehavior behavior)
        {
            // Relies on the scaling members lying in one numeric range; any value from
            // ScaleLeftCenter to ScaleBottomLeft counts as scaling.
            return behavior >= TransformBehavior.ScaleLeftCenter &&
                   behavior <= TransformBehavior.ScaleBottomLeft;
        }

        /// <summary>
        /// Manipulate shares the left-center scale permission, and any behavior not listed maps to
        /// None.
        /// </summary>
        public static PermittedTransforms ToPermittedTransforms(this TransformBehavior behavior)
        {
            switch (behavior)
            {
                case TransformBehavior.Translate:
                    return PermittedTransforms.Translate;
                case TransformBehavior.Rotate:
                    return PermittedTransforms.Rotate;
                case TransformBehavior.Manipulate:
                case TransformBehavior.ScaleLeftCenter:
                    return PermittedTransforms.LeftCenterScale;
                case TransformBehavior.ScaleTopLeft:
                    return PermittedTransforms.TopLeftConerScale;
                case TransformBehavior.ScaleTopCenter:
                    return PermittedTransforms.TopCenterScale;
                case TransformBehavior.ScaleTopRight:
                    return PermittedTransforms.TopRightConerScale;
                case TransformBehavior.ScaleRightCenter:
                    return PermittedTransforms.RightCenterScale;
                case TransformBehavior.ScaleBottomRight:
                    return PermittedTransforms.BottomRightCornerScale;
                case TransformBehavior.ScaleBottomCenter:
                    return PermittedTransforms.BottomCenterScale;
                case TransformBehavior.ScaleBottomLeft:
                    return PermittedTransforms.BottomLeftCornerScale;
                default:
                    return PermittedTransforms.None;
            }
        }
    }
}
