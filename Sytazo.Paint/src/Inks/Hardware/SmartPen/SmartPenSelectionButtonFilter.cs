/*
 * Lets the smart pen's square button switch writing or eraser input into selection mode. The
 * filter activates SelectionMode on a device down while the button is held and, when the whole
 * input completes, deactivates it through DispatcherTask.
 */
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Settings;
using Sytazo.Windows.Mathematics;
using Sytazo.Windows.Threading;

namespace Sytazo.Paint.Inks.Hardware.SmartPen;

public class SmartPenSelectionButtonFilter : ActiveModeFilter, IAttachedSetting<SmartPenSelectionButtonSettings>
{
	public SmartPenSelectionButtonFilter()
	{
		// Initial predicate; OnSwitchOn replaces it with one built from Settings.OnCanSelect.
		OnCanBeActivated = filter => CurrentMode is WritingPenMode or EraserMode;
	}

	public override bool IsEnabled
	{
		get => Settings.IsEnabled;
		set => Settings.IsEnabled = value;
	}

	protected override void OnSwitchOn()
	{
		OnCanBeActivated = ModetoFilterCanBeActivated(() => Settings.OnCanSelect);
		base.OnSwitchOn();
	}

	protected override void OnDeviceDown(ModeInputEventArgs e)
	{
		// Reads the button state last set in SmartPen's window hook, so it has no effect unless
		// SmartPen.Enable has hooked a window.
		if (CanBeActivated() && IsSquareButtonPressed())
		{
			ActivateTargetMode();
		}
		base.OnDeviceDown(e);
	}

    protected override void OnWholeProgressCompleted()
    {
        if (IsActive)
        {
            // 解决教鞭画教学笔迹时，会触发停用选区操作
            DispatcherTask.Start(DeactivateTargetMode);

        }
    }

	protected override Mode GetTargetMode()
	{
		return new SelectionMode();
	}

	private bool IsSquareButtonPressed()
	{
		return SmartPen.IsSquareButtonPressed;
	}

	public SmartPenSelectionButtonSettings Settings => GetSetting<SmartPenSelectionButtonSettings>();
}
