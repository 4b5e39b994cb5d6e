/*
 * A WPF ShaderEffect that drives a compiled pixel shader with two brush inputs and five constant
 * registers. Input and Virtual are sampler registers 0 and 1. Scale, Center and Offset feed
 * constant registers c0 to c2, and the private TopLeft and BottomRight properties feed c3 and c4.
 * VirtualBounds is not sent to the shader itself; its change callback splits the rectangle into
 * those two corner properties. The constructor loads the shader from the assembly's resources and
 * pushes each register's value once, because the constant callbacks only run on later changes.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Sytazo.Paint.Framework.Shaders
{
    ///<summary>Scales a taregt visual without affecting pointer inputs beneath</summary>
    public class ScaleShaderEffect : ShaderEffect
    {
        #region Statics

        /// <summary>
        /// Scales target Visual without affecting pointer inputs beneath.
        /// </summary>
        public ScaleShaderEffect()
        {
            // The pack URI is built from the running assembly's name, so the .ps file must be
            // compiled into that assembly as a resource at this relative path.
            PixelShader = new PixelShader();
            PixelShader.UriSource = new Uri("pack://application:,,,/"
                + Assembly.GetExecutingAssembly().GetName().Name
                + ";component/Utils_/Shaders/ScaleShaderEffect.ps",
                UriKind.Absolute);

            //First time setup
            UpdateShaderValue(InputProperty);

            // The static registrations are initialized before any instance exists, so these fields
            // are already set even though they are declared further down.
            UpdateShaderValue(VirtualProperty);
            UpdateShaderValue(ScaleProperty);
            UpdateShaderValue(CenterProperty);
            UpdateShaderValue(OffsetProperty);
            // VirtualBounds needs no push of its own, because the corner defaults (0,0) and (1,1)
            // already match its default Rect(0,0,1,1).
            UpdateShaderValue(topLeftProperty);
            UpdateShaderValue(bottomRightProperty);
        }

        /// <summary>
        /// The main target visual (.Visual) to be scaled by the shader.
        /// </summary>
        public Brush Input
        {
            get { return ((Brush)(GetValue(InputProperty))); }
            set { SetValue(InputProperty, value); }
        }

        /// <summary>
        /// Mask Visual Brush, The mask Visual to be scaled by the shader.
        /// </summary>
        public Brush Virtual
        {
            get { return ((Brush)(GetValue(VirtualProperty))); }
            set { SetValue(VirtualProperty, value); }
        }

        /// <summary>
        /// The scale value factor
        /// </summary>
        public double Scale
        {
            get { return ((double)(GetValue(ScaleProperty))); }
            set { SetValue(ScaleProperty, value); }
        }

        /// <summary>
        /// The normalized center point to scale the target visual from.
        /// </summary>
        public Point Center
        {
            get { return ((Point)(GetValue(CenterProperty))); }
            set { SetValue(CenterProperty, value); }
        }

        /// <summary>
        /// The (pixel) offset value to compensate the target visual's center of scaling.
        /// </summary>
        public Vector Offset
        {
            get { return ((Vector)(GetValue(OffsetProperty))); }
            set { SetValue(OffsetProperty, value); }
        }

        /// <summary>
        /// The (pixel) bounds of virtual UIElement
        /// </summary>
        public Rect VirtualBounds
        {
            get => ((Rect)GetValue(VirtualBoundsProperty));
            set => SetValue(VirtualBoundsProperty, value);
        }
        #endregion


        #region Registrations
        /// <summary>
        /// The last argument is the sampler register the shader reads this brush from; Virtual uses
        /// register 1.
        /// </summary>
        public static readonly DependencyProperty InputProperty =
            ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(ScaleShaderEffect), 0);

        public static readonly DependencyProperty VirtualProperty =
            ShaderEffect.RegisterPixelShaderSamplerProperty("Virtual", typeof(ScaleShaderEffect), 1);


        /// <summary>
        /// Default 1.0. PixelShaderConstantCallback(0) copies each change into constant register
        /// c0, and the Center, Offset, TopLeft and BottomRight registrations use c1 to c4 the same
        /// way.
        /// </summary>
        public static readonly DependencyProperty ScaleProperty =
            DependencyProperty.Register("Scale", typeof(double), typeof(ScaleShaderEffect),
            new UIPropertyMetadata(1.0, PixelShaderConstantCallback(0)));


        /// <summary>
        /// Defaults to (0.5, 0.5), the middle in normalized coordinates.
        /// </summary>
        public static readonly DependencyProperty CenterProperty =
            DependencyProperty.Register("Center", typeof(Point), typeof(ScaleShaderEffect),
            new UIPropertyMetadata(new Point(.5, .5), PixelShaderConstantCallback(1)));


        public static readonly DependencyProperty OffsetProperty =
            DependencyProperty.Register("Offset", typeof(Vector), typeof(ScaleShaderEffect),
            new UIPropertyMetadata(new Vector(0, 0), PixelShaderConstantCallback(2)));


        /// <summary>
        /// Private, so it is written only through OnVirtualBoundsChanged. Together with
        /// bottomRightProperty it carries VirtualBounds to the shader as two points.
        /// </summary>
        private static readonly DependencyProperty topLeftProperty =
            DependencyProperty.Register("TopLeft", typeof(Point), typeof(ScaleShaderEffect),
            new UIPropertyMetadata(new Point(.0, .0), PixelShaderConstantCallback(3)));


        private static readonly DependencyProperty bottomRightProperty =
            DependencyProperty.Register("BottomRight", typeof(Point), typeof(ScaleShaderEffect),
            new UIPropertyMetadata(new Point(1, 1), PixelShaderConstantCallback(4)));


        /// <summary>
        /// Uses plain metadata instead of a shader callback, since Rect is not among the types a
        /// pixel shader constant callback accepts; OnVirtualBoundsChanged forwards it instead.
        /// </summary>
        public static readonly DependencyProperty VirtualBoundsProperty =
            DependencyProperty.Register("VirtualBounds", typeof(Rect), typeof(ScaleShaderEffect), new PropertyMetadata(new Rect(0, 0, 1, 1), OnVirtualBoundsChanged));
        
        private static void OnVirtualBoundsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Example: a new Rect(10, 20, 100, 50) sends TopLeft (10,20) to c3 and BottomRight
            // (110,70) to c4.
            var rect= (Rect)e.NewValue;
            d.SetValue(topLeftProperty, rect.TopLeft);
            d.SetValue(bottomRightProperty, rect.BottomRight);
        }
        #endregion
    }
}
