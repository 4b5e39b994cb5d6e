/*
 * XAML markup extension whose double becomes the converter parameter that BoardUnitExtension
 * divides by the board's content scale.
 */
using System.Windows.Markup;

namespace Sytazo.Paint.Markups
{
    public class BoardDoubleUnit : BoardUnitExtension
    {
        public BoardDoubleUnit() { }
        public BoardDoubleUnit(double value) => DoubleValue = value;

        [ConstructorArgument("value")]
        public double DoubleValue { get; set; }

        protected override object Value => DoubleValue;
    }
}
