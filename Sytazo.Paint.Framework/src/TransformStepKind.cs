/*
 * Whether a transform step is measured from the origin or from the previous step.
 */
namespace Sytazo.Paint.Framework
{
    public enum TransformStepKind
    {
        RelativeToOrigin,
        RelativeToLastStep,
    }
}
