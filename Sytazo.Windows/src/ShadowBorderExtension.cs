/*
 * A XAML markup extension that builds a ShadowBorder from its settable properties when
 * ProvideValue is called, with each property defaulting to the value shown. GradientFunction picks
 * the gradient curve, which becomes a function of x multiplied by Opacity, raised to at least one.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

namespace Sytazo.Windows;

[StructLayout(LayoutKind.Auto, CharSet = CharSet.Unicode)]
public class ShadowBorderExtension : MarkupExtension
{
  public Color Color { get; set; } = Colors.Black;
  public Color WindowOutterBorderColor { get; set; } = Color.FromArgb(11, 0, 0, 0);
  public Thickness WindowOutterBorderThickness { get; set; } = new Thickness(0);
  public Color InactiveColor { get; set; } = Color.FromArgb(153, 0, 0, 0);
  public Thickness Radius { get; set; } = new Thickness(60);
  public double Opacity { get; set; } = 1;
  public Thickness Shrink { get; set; } = new Thickness(27, 27, 27, 25);
  public bool CanResize { get; set; } = true;
  public ShadowGradientFunction GradientFunction { get; set; } = ShadowGradientFunction.Cubic;

  /// <summary>
  /// Each call returns a new ShadowBorder, so every markup use gets its own instance.
  /// </summary>
  public override object ProvideValue(IServiceProvider serviceProvider)
  {
    return new ShadowBorder
    {
      Color = Color,
      InactiveColor = InactiveColor,
      Radius = Radius,
      Opacity = Opacity,
      Shrink = Shrink,
      WindowOutterBorderColor = WindowOutterBorderColor,
      WindowOutterBorderThickness = WindowOutterBorderThickness,
      GradientFunc = Func(GradientFunction, Opacity),
      CanResize = CanResize
    };
  }

  /// <summary>
  /// For example, Quadratic with Opacity 2 maps x = 0.5 to 0.25 * 2 = 0.5, while Opacity 0.5 is
  /// raised to 1 and gives 0.25.
  /// </summary>
  private static Func<double, double> Func(ShadowGradientFunction function, double opacity)
  {
    // Below one, ShadowBorder scales by its own Opacity, so the curve stays at full strength here.
    if (opacity < 1.0)
      opacity = 1.0;
    switch (function)
    {
    case ShadowGradientFunction.Liear:
      return x => x * opacity;
    case ShadowGradientFunction.Quadratic:
      return x => Math.Pow(x, 2) * opacity;
    case ShadowGradientFunction.Cubic:
      return x => Math.Pow(x, 3) * opacity;
    case ShadowGradientFunction.Sine:
      // Math.Sin takes x in radians.
      return x => Math.Sin(x) * opacity;
    // Any enum value other than the four handled cases throws here, and so out of ProvideValue.
    default:
      throw new NotSupportedException();
    }
  }
}
