/*
 * Stores an outline stroke thickness and can enlarge a geometry to cover its stroke by uniting a
 * pen-widened copy with the original. DefineLineThickness only stores the value;
 * IncludeLineThickness also sets the included flag.
 */
using System.Windows.Media;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 轮廓定义上下文
    /// </summary>
    internal class OutlineDefinitionContext : IOutlineDefinetionContext
    {
        private static readonly Brush mockBrush = Brushes.White;
        private bool thicknessWasIncluded;
        private double thickness;

        internal bool IsThicknessIncluded { get => thicknessWasIncluded; private set => thicknessWasIncluded = value; }
        internal double Thickness { get => thickness; private set => thickness = value; }

        public void DefineLineThickness(double thickness)
        {
            Thickness = thickness;
        }

        public Geometry IncludeLineThickness(Geometry baseGeometry, double thickness)
        {
            IsThicknessIncluded = true;
            Thickness = thickness;

            // Widening adds half the thickness on each side: thickness 4 turns a 10 by 10 square's
            // bounds into 14 by 14.
            return Geometry.Combine(
                baseGeometry.GetWidenedPathGeometry(new Pen(mockBrush, thickness)), baseGeometry,
                GeometryCombineMode.Union, default
            );
        }
    }
}
