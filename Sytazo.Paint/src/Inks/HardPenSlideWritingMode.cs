/*
 * Writes pen strokes onto the current slide, with settings taken from the slide and no board
 * transform. One InkCanvas is created on first switch on and re-attached to the current slide on
 * later ones. Every collected stroke with points is added to the slide as Ink at once. Ending the
 * dry is delayed by 15 ms and then posted at background priority.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Threading;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Settings;
using Sytazo.Windows.Input;
using System.ComponentModel;
using Sytazo.Paint.Framework.Settings;

#nullable enable

namespace Sytazo.Paint.Inks;

public class HardPenSlideWritingMode : WritingPenMode, IPenMode, IDisposable
{
    private InkCanvas? _inkCanvas;
    private InkBoardSettings _inkBoardSettings = null!;

    protected InkCanvas? InkCanvas
    {
        get => _inkCanvas;
        set => _inkCanvas = value;
    }

    private InkBoardSettings InkBoardSettings
    {
        get => _inkBoardSettings;
        set => _inkBoardSettings = value;
    }

    /// <summary>
    /// Re-adds the settings subscription on every call, so each call must be matched by
    /// OnSwitchOff, which removes it.
    /// </summary>
    protected override void OnSwitchOn()
    {
        var currentSlide = CurrentSlide;
        InkBoardSettings = currentSlide.GetSettings<InkBoardSettings>();
        if (InkCanvas == null)
        {
            InkCanvas = new InkCanvas(false);
            InkCanvas.DynamicRenderer = GetDynamicRenderer(InkCanvas);
            currentSlide.AddUtilities(InkCanvas);
            InkCanvas.Init();
            InkCanvas.StrokesCollected += InkCanvas_StrokesCollected;
        }
        else if (!currentSlide.ContainsUtilities(InkCanvas))
        {
            currentSlide.AddUtilities(InkCanvas);
            InkCanvas.Start();
        }

        InkBoardSettings.PropertyChanged += InkBoardSettings_OnPropertyChanged;
        UpdateInkBoardSettings();
        
        base.OnSwitchOn();
    }

    protected override void OnSwitchOff()
    {
        var currentSlide = CurrentSlide;

        // Assumes OnSwitchOn ran first, since the canvas is only created there.
        InkCanvas!.Stop();
        currentSlide.RemoveUtilities(InkCanvas);
        InkBoardSettings.PropertyChanged -= InkBoardSettings_OnPropertyChanged;
        
        base.OnSwitchOff();
    }

    private void InkBoardSettings_OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        UpdateInkBoardSettings();
    }

    protected virtual DynamicRenderer GetDynamicRenderer(InkCanvas inkCanvas)
    {
        return new DynamicRenderer(inkCanvas);
    }

    /// <summary>
    /// dryCount counts handlers still waiting out the delay; EndDry is posted only when no other
    /// delayed call is pending as this one resumes. A burst of batches within 15 ms therefore ends
    /// only the last batch's dry.
    /// </summary>
    protected virtual async void InkCanvas_StrokesCollected(object sender, InkSynchronizer e)
    {
        foreach (InkSynchronizer.StrokeSynchronizer item in e.BeginDry())
        {
            AsInk(item);
        }

        dryCount++;
        await Task.Delay(15);
        dryCount--;
        if (dryCount == 0)
        {
            ((InputProcessor)this).CurrentSlide.Dispatcher.InvokeAsync(() => { e.EndDry(); },
                DispatcherPriority.Background);
        }
    }

    /// <summary>
    /// Skips null or empty point collections; unlike the board-input mode, it passes the
    /// synchronizer's DrawingAttributes without copying them.
    /// </summary>
    protected virtual void AsInk(InkSynchronizer.StrokeSynchronizer synchronizer)
    {
        var stylusPoints = synchronizer.StylusPointCollection;
        if (stylusPoints == null || !stylusPoints.Any())
            return;
        
        var slide = CurrentSlide;
        var combinedStroke = new CombinedStroke(stylusPoints, synchronizer.DrawingAttributes);
        combinedStroke.GetGeometry(synchronizer.DrawingAttributes);
        var ink = new Ink(combinedStroke);
        slide.Add(ink);
    }

    protected void UpdateInkBoardSettings()
    {
        InkCanvas.DynamicRenderer.UpdateInkBoardSettings(InkBoardSettings);
    }

    private int dryCount;

    public void Dispose()
    {
        InkCanvas?.Dispose();
    }
}
