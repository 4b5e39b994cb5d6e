/*
 * Wraps a compiled pixel shader that adjusts the brightness, contrast and saturation of whatever
 * it is applied to. The sampled input maps to sampler register 0. The three doubles map to shader
 * constant registers 0, 1 and 2, and each is pushed to the shader when its property changes. All
 * instances share one PixelShader loaded from a pack URI.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Sytazo.Paint.Images
{
public class BrightContrastSaturationEffect : ShaderEffect
{
	public static readonly DependencyProperty InputProperty = RegisterPixelShaderSamplerProperty(
		"Input", typeof (BrightContrastSaturationEffect), 0);

	public static readonly DependencyProperty BrightnessProperty = DependencyProperty.Register(
			"Brightness", typeof (double), typeof (BrightContrastSaturationEffect),
			new UIPropertyMetadata(0.0, PixelShaderConstantCallback(0))
		);

	public static readonly DependencyProperty ContrastProperty = DependencyProperty.Register(
			"Contrast", typeof (double), typeof (BrightContrastSaturationEffect),
			new UIPropertyMetadata(0.0, PixelShaderConstantCallback(1))
		);

	public static readonly DependencyProperty SaturationProperty = DependencyProperty.Register(
			"Saturation", typeof (double), typeof (BrightContrastSaturationEffect),
			new UIPropertyMetadata(0.0, PixelShaderConstantCallback(2))
		);

	/// <summary>
	/// Created once for the type and reused by every instance, so the .ps resource must exist at
	/// this pack path.
	/// </summary>
	private static readonly PixelShader MShader = new PixelShader {
		UriSource = new Uri("pack://application:,,,/Sytazo.Paint;component/Elements_/Images/Picture_/AdjustImage.ps")
	};

	public BrightContrastSaturationEffect()
	{
		PixelShader = MShader;
		// Pushes the current values, defaults included, to the shader once, since the change
		// callbacks only fire on later changes.
		UpdateShaderValue(InputProperty);
		UpdateShaderValue(BrightnessProperty);
		UpdateShaderValue(ContrastProperty);
		UpdateShaderValue(SaturationProperty);
	}

	public Brush Input
	{
		get { return (Brush) GetValue(InputProperty); }
		set { SetValue(InputProperty, value); }
	}

	public double Brightness
	{
		get { return (double) GetValue(BrightnessProperty); }
		set { SetValue(BrightnessProperty, value); }
	}

	public double Contrast
	{
		get { return (double) GetValue(ContrastProperty); }
		set { SetValue(ContrastProperty, value); }
	}

	public double Saturation
	{
		get { return (double) GetValue(SaturationProperty); }
		set { SetValue(SaturationProperty, value); }
	}
}
}
