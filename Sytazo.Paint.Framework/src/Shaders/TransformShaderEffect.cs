/*
 * A WPF ShaderEffect that passes an affine transform to a compiled pixel shader as its inverse.
 * Setting Transform runs OnTransformPropertyChanged, which inverts the matrix. It writes the
 * inverse's 2×2 linear part to the read-only M property (register c0, as a Point4D) and its
 * translation to Offset (register c1). Only this class holds the keys that can write M and Offset.
 * The constructor loads the shader from the assembly's resources and pushes the sampler and both
 * registers once.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Framework.Shaders
{
    public class TransformShaderEffect : ShaderEffect
    {
        public TransformShaderEffect()
        {
            PixelShader = new PixelShader();
            PixelShader.UriSource = new Uri("pack://application:,,,/"
                + Assembly.GetExecutingAssembly().GetName().Name
                + ";component/Utils_/Shaders/TransformShaderEffect.ps",
                UriKind.Absolute);
            UpdateShaderValue(InputProperty);
            // The defaults, identity and zero offset, equal the inverse of the default
            // Transform.Identity, which never raises the change callback, so the shader starts
            // consistent with Transform.
            UpdateShaderValue(MatrixPropertyKey.DependencyProperty);
            UpdateShaderValue(OffsetPropertyKey.DependencyProperty);
        }

        public Brush Input
        {
            get { return (Brush)GetValue(InputProperty); }
            set { SetValue(InputProperty, value); }
        }

        public GeneralTransform Transform
        {
            get => (GeneralTransform)GetValue(TransformProperty);
            set => SetValue(TransformProperty, value);
        }

        private static void OnTransformPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Matrix matrx = ((Transform)e.NewValue).Value;
            // Only an exactly zero determinant is skipped. A singular matrix has no inverse, and
            // the previous M and Offset stay in effect.
            if (!Equals(matrx.M11 * matrx.M22 - matrx.M12 * matrx.M21, 0.0))
            {
                // Example: a scale of 2 with translation (10,0) has determinant 4, and its inverse
                // gives M = (0.5, 0, 0, 0.5) and Offset (-5, 0).
                matrx.Invert();
                d.SetValue(MatrixPropertyKey, new Point4D(matrx.M11, matrx.M12, matrx.M21, matrx.M22));
                d.SetValue(OffsetPropertyKey, new Vector(matrx.OffsetX, matrx.OffsetY));
            }
        }



        public static readonly DependencyProperty InputProperty =
            ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(TransformShaderEffect), 0);

        /// <summary>
        /// The Point4D packs M11, M12, M21 and M22 into one float4 register; the default (1,0,0,1)
        /// is the identity.
        /// </summary>
        private static readonly DependencyPropertyKey MatrixPropertyKey =
            DependencyProperty.RegisterReadOnly("M", typeof(Point4D), typeof(TransformShaderEffect), new UIPropertyMetadata(new Point4D(1.0, 0.0, 0.0, 1.0), ShaderEffect.PixelShaderConstantCallback(0)));

        private static readonly DependencyPropertyKey OffsetPropertyKey =
            DependencyProperty.RegisterReadOnly("Offset", typeof(Vector), typeof(TransformShaderEffect), new UIPropertyMetadata(new Vector(0.0, 0.0), ShaderEffect.PixelShaderConstantCallback(1)));

        public static readonly DependencyProperty TransformProperty =
            DependencyProperty.Register("Transform", typeof(GeneralTransform), typeof(TransformShaderEffect),
            new PropertyMetadata(System.Windows.Media.Transform.Identity, OnTransformPropertyChanged));
    }
}
