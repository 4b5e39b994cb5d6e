/*
 * Code-behind for the hold-feedback control. It positions itself through PositionTransform, starts
 * ShowStoryboard on Show and stops it on Close. It raises WaitEnough from the storyboard's
 * Completed handler, so the callback follows the animation running to its end.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Sytazo.Paint.Features.Transformation;

/// <summary>
/// BoardMenuTouchVisualizerControl.xaml 的交互逻辑
/// </summary>
public partial class BoardMenuTouchVisualizerControl
{
    public BoardMenuTouchVisualizerControl()
    {
        InitializeComponent();

        // The initial position is read back from the transform after InitializeComponent, so it
        // matches whatever the markup set.
        this._Position = new Point(PositionTransform.X, PositionTransform.Y);
        _ShowStoryboard = (Storyboard)FindResource("ShowStoryboard");
    }

    private Point _Position;

    internal Point Position
    {
        get => _Position;
        set
        {
            // The transform and the cached point are updated together, so the getter always
            // reports what is rendered.
            PositionTransform.X = value.X;
            PositionTransform.Y = value.Y;
            _Position = value;
        }
    }

    private readonly Storyboard _ShowStoryboard;

    internal void Show()
    {
        _ShowStoryboard.Begin();
    }

    internal void Close()
    {
        _ShowStoryboard.Stop();
    }

    private Action _WaitEnough;

    internal Action WaitEnough
    {
        get => _WaitEnough;
        set => _WaitEnough = value;
    }

    private void ShowStoryboard_Completed(object sender, EventArgs e)
    {
        _WaitEnough?.Invoke();
    }
}
