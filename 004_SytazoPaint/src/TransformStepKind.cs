namespace Sytazo.Paint
{
    public enum TransformStepKind
    {
        /// <summary>
        /// 基于原点的转换变换
        /// </summary>
        RelativeToOrigin,
        /// <summary>
        /// 基于基于上一阶段的增量转换变换
        /// </summary>
        RelativeToLastStep,
    }
}
