/*
 * XAML markup extension that hands a Thickness to BoardUnitExtension, whose binding divides each
 * of its four sides by the board's content scale.
 */
using System.Windows;
using System.Windows.Markup;

namespace Sytazo.Paint.Markups
{
    public class BoardThicknessUnit : BoardUnitExtension
    {
        public BoardThicknessUnit() { }
        public BoardThicknessUnit(Thickness value) => ThicknessValue = value;

        [ConstructorArgument("value")]
        public Thickness ThicknessValue { get; set; }

        protected override object Value => ThicknessValue;
    }
}
