/*
 * Zooms an element by scaling it about the centre of its external bounds, from scale 1 to 2 by
 * default. Starting the storyboard records the element's transform, opacity and scale centre.
 * BackToPreparingState puts the saved transform and opacity back. GoToPlayedState applies the end
 * scale on top of the saved transform, capturing the current transform first if none is saved.
 * When either end scale axis is near zero, it applies the fixed HidePadding scale instead and sets
 * opacity to 0, so the element ends hidden.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;
using Sytazo.Windows.Mathematics.Geometries;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;


public class ZoomAnimation : ScaleAnimation, IAnimationState, IAnimationAnnotation {
    bool IAnimationAnnotation.IsSupportPreview => _supportPreview;

    private readonly bool _supportPreview = true;

    /// <summary>
    /// Used as the scale in place of EndScale when either EndScale axis is within 0.00001 of zero.
    /// </summary>
    private readonly Size HidePadding = new Size(0.078125, 0.078125);

    /// <summary>
    /// Filled in InitializeStoryboard. _matrix is cleared on restore, while _opacity is kept and
    /// reused by later played-state calls.
    /// </summary>
    private double? _opacity;
    private Point innerCenter;
    private Matrix? _matrix;
        
    internal ZoomAnimation() {
        Initialize();
    }

    public ZoomAnimation(Element owner) : base(owner) {
        Initialize();
    }
        
    protected override void InitializeStoryboard() {
        var element = Owner as Element;
        if (element == null) throw new ArgumentException("Owner isn't element!");
        // The scale centre is taken again each time the storyboard is built, so it follows the
        // element's current outline.
        ScaleCenter = element.Outline.GetExternalBounds(true).Center();
        innerCenter = ScaleCenter;
        _opacity = Owner.Opacity;
        _matrix = element.Transform;
        
        base.InitializeStoryboard();
    }

    /// <summary>
    /// DecelerationRatio 1 makes the whole zoom slow down towards its end.
    /// </summary>
    private void Initialize() {
        StartScale = new Size(1, 1);
        EndScale = new Size(2, 2);
        DecelerationRatio = 1;
    }

    //播放结束时候呼叫此接口
    public void BackToPreparingState() {
        // Both values exist only after InitializeStoryboard, so before any run this does nothing.
        // Clearing _matrix makes the next GoToPlayedState capture a fresh transform.
        if (_matrix != null && _opacity != null) {
            
            var element = Owner as Element;
            if (element == null) throw new ArgumentException("Owner isn't element!");
            
            element.Transform = (Matrix)_matrix;
            Owner.Opacity = (double)_opacity;
            _matrix = null;
        }
    }

    public void GoToPlayedState() {
        // The absolute value makes negative (mirrored) scales near zero count as zero too.
        bool isEndScaleZero = Sytazo.Windows.Mathematics.Nearly.Equals(Math.Abs(EndScale.Width), 0, 0.00001) || Sytazo.Windows.Mathematics.Nearly.Equals(Math.Abs(EndScale.Height), 0, 0.00001);
        
        if (_matrix == null) {
            var element = Owner as Element;
            if (element == null) throw new ArgumentException("Owner isn't element!");
            _matrix = element.Transform;
        }

        // The scale always goes onto the saved starting matrix and never onto the current
        // transform, so repeated calls do not compound.
        SetScaleTransform(isEndScaleZero ? HidePadding : EndScale, (Matrix)_matrix, innerCenter);
        // Opacity is left untouched if the storyboard never ran, because then no opacity was
        // saved.
        if (_opacity != null)
            Owner.Opacity = isEndScaleZero ? 0 : (double)_opacity;
    }
        
    private void SetScaleTransform(Size scaleSize, Matrix matrix, Point scaleCenter) {
        var element = Owner as Element;
        if (element == null) throw new ArgumentException("Owner isn't element!");
        var scaleTransform = new ScaleTransform {
            CenterX = scaleCenter.X,
            CenterY = scaleCenter.Y,
            ScaleX = scaleSize.Width,
            ScaleY = scaleSize.Height
        };
        // Append applies the scale after the existing matrix. Example: scale (2,2) about centre
        // (50,50) moves point (60,50) to (70,50).
        matrix.Append(scaleTransform.Value);
        element.Transform = matrix;
    }
}
