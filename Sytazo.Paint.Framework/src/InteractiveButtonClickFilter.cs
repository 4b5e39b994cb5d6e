using Sytazo.Paint.Framework.Controls;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Framework
{
	/// <summary>
	/// The board's click filter for the <see cref="InteractiveButton"/>s inside elements: an input whose primary
	/// press starts on one keeps the board in the do-nothing mode (no ink, no selection) until it ends or turns into
	/// a drag, and a tap clicks that button.
	/// </summary>
	public sealed class InteractiveButtonClickFilter : ClickModeFilter
	{
		/// <summary>
		/// The button under the press that started this input, or null.
		/// </summary>
		private InteractiveButton _pressedButton;

		protected override void OnInputStarting(ModeInputEventArgs e)
		{
			_pressedButton = e.Button == DeviceButton.Left ? HitInteractiveButton(CurrentSlide, e.Position) : null;
			if (_pressedButton != null)
			{
				IsCurrentModeEnabled = false;
			}
		}

		protected override void OnElementClicked(ModeInputEventArgs e)
		{
			if (_pressedButton != null)
			{
				PerformClick(_pressedButton);
			}
		}

		protected override void OnElementDragStarted(ModeInputDragEventArgs e)
		{
			// A drag is no click: the board's mode takes the input over from here (the controller hands it the
			// contacts still down), so an element can still be moved by its button.
			IsCurrentModeEnabled = true;
		}

		protected override void OnWholeProgressCompleted()
		{
			_pressedButton = null;
			IsCurrentModeEnabled = true;
		}
	}
}
