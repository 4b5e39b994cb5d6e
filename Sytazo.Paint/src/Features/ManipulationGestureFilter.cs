/*
 * Watches touch manipulation on the current slide's render source while switched on, and may
 * activate a fresh ManipulationGestureMode over the current mode when a gesture begins. OnSwitchOn
 * hooks ManipulationStarting and ManipulationStarted and, when per-slide manipulation is set,
 * restores that slide's saved offset and scale. OnSwitchOff unhooks both events and saves the
 * board's offset and scale back for the slide. ElementBehaviorOnManipulation decides whether
 * touches on an element block activation and whether single-touch manipulation is allowed. When
 * the activated mode reports completion, the filter deactivates it and turns manipulation back on
 * for the render source.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.SelectionBoxs;
using Sytazo.Paint.Framework.Settings;

namespace Sytazo.Paint.Features;

/// <summary>
/// 可浮动到当前模式上的手势过滤器。
/// </summary>
public class ManipulationGestureFilter : ActiveModeFilter, IAttachedSetting<ManipulationGestureSettings>
{
    [NotNull]
    private Board _board;
        /// <summary>
        /// Snapshot of Settings.IsSlideIndependentManipulation taken at switch-on, so OnSwitchOff
        /// saves state under the same rule that restored it; null while switched off.
        /// </summary>
        private bool? _isSlideIndependentManipulation;

    public ManipulationGestureFilter()
    {
        EnablingDurationFromInputStarting = TimeSpan.FromMilliseconds(100);
    }

    public override bool IsEnabled
        {
        get { return Settings.IsEnabled; }
        set { Settings.IsEnabled = value; }
    }

    protected override void OnSwitchOn()
    {
        var uiElement = Board.GetRenderSource(CurrentSlide);
        uiElement.IsManipulationEnabled = true;

        uiElement.ManipulationStarting += OnManipulationStarting;
        uiElement.ManipulationStarted += OnManipulationStarted;

        OnCanBeActivated = Settings.OnCanBeActivated;

                // The board is kept because OnSwitchOff reads its offset and scale to save them; a
                // slide not on a Board fails here, after the events above are already hooked.
                if (GetBoard() is not Board board) {
                        throw new ArgumentException("此时的Filter的当前的Slide应该是在 Board 上");
                }
                this._board = board;
                this._isSlideIndependentManipulation = Settings.IsSlideIndependentManipulation;

                if (this._isSlideIndependentManipulation == true) {
                        // 读取本地存储的位移值、缩放值
                        SlideManipulationInfo manipulationInfo = SlideManipulationHelper.GetSlideManipulationInfo(CurrentSlide);
                        // With no saved info for the slide, each configured default is applied,
                        // and an unset default leaves the board's current value.
                        if (manipulationInfo == null) {
                                if (Settings.DefaultOffset.HasValue) {
                                        board.ContentOffset = Settings.DefaultOffset.Value;
                                }

                                if (Settings.DefaultScale.HasValue) {
                                        board.ContentScale = Settings.DefaultScale.Value;
                                }
                        } else {
                                board.ContentOffset = manipulationInfo.Offset;
                                board.ContentScale = manipulationInfo.Scale;
                        }
                }
    }

        /// <summary>
        /// 执行关闭操作，由于当前已支持页面独立缩放，进行存储当前页面已缩放、已偏移的信息，当下一次回到这个页面时读取存储值、恢复缩放和偏移信息。
        /// </summary>
	protected override void OnSwitchOff()
	{
		var uiElement = Board.GetRenderSource(CurrentSlide);
		uiElement.IsManipulationEnabled = false;

		uiElement.ManipulationStarting -= OnManipulationStarting;
		uiElement.ManipulationStarted -= OnManipulationStarted;

		var board = this._board;
		// Stored per slide so the next OnSwitchOn on the same slide restores this offset and
		// scale.
		if (this._isSlideIndependentManipulation == true) {
			SlideManipulationHelper.SetSlideManipulationInfo(CurrentSlide, new SlideManipulationInfo(board.ContentOffset, board.ContentScale)
			);
		}

		this._isSlideIndependentManipulation = null;
	}


	private void OnManipulationStarting(object sender, ManipulationStartingEventArgs e)
	{
		// Touches that start on a selection box are left to that box: Mode and single-touch stay
		// unchanged here, and OnManipulationStarted returns early for them too.
		if (IsAnyTouchPointOnSelectionBox(e.Manipulators)) return;

		e.Mode = ManipulationModes.All; //以便操作是能返回需要的信息
		var settings = Settings;
		if (settings.ElementBehaviorOnManipulation == ElementBehaviorOnManipulation.SlideManipulation)
		{
			e.IsSingleTouchEnabled = settings.IsSingleTouchEnabled;
		}
		else if (settings.ElementBehaviorOnManipulation == ElementBehaviorOnManipulation.Auto)
		{
			// In Auto, a touch on an element leaves IsSingleTouchEnabled unchanged.
			if (!IsAnyTouchPointOnElement(e.Manipulators))
			{
				//仅当操作不涉及任何元素时，应用单点缩放/平移属性
				e.IsSingleTouchEnabled = settings.IsSingleTouchEnabled;
			}
		}
		else if (settings.ElementBehaviorOnManipulation == ElementBehaviorOnManipulation.ElementManipulation)
		{
			//应用单点缩放/平移属性
			e.IsSingleTouchEnabled = settings.IsSingleTouchEnabled;
		}
	}

	private void OnManipulationStarted(object sender, ManipulationStartedEventArgs e)
	{
		if (IsAnyTouchPointOnSelectionBox(e.Manipulators)) return; //正在选择框操作的手指不用于元素操作

		// In Auto the mode is activated only when no touch hits an element; SlideManipulation and
		// ElementManipulation activate it whenever CanBeActivated passes.
		if (!CanBeActivated()) return;
		var settings = Settings;
		if (settings.ElementBehaviorOnManipulation == ElementBehaviorOnManipulation.SlideManipulation)
		{
			ActivateTargetMode();
		}
		else if (settings.ElementBehaviorOnManipulation == ElementBehaviorOnManipulation.Auto)
		{
			if (!IsAnyTouchPointOnElement(e.Manipulators))
			{
				ActivateTargetMode();
			}
		}
		else if (settings.ElementBehaviorOnManipulation == ElementBehaviorOnManipulation.ElementManipulation)
		{
			ActivateTargetMode();
		}
	}

	protected override Mode GetTargetMode()
	{
		// A new mode per activation; its ManipulationCompleted event is how this filter
		// deactivates it.
		var mode = new ManipulationGestureMode();
		mode.ManipulationCompleted += ModeOnManipulationCompleted;
		return mode;
	}

	private void ModeOnManipulationCompleted(object sender, EventArgs eventArgs)
	{
		((ManipulationGestureMode)sender).ManipulationCompleted -= ModeOnManipulationCompleted;

		// The handler was removed first so the discarded mode keeps no reference to this filter;
		// manipulation is then set back on so the filter sees the next gesture.
		DeactivateTargetMode();
		Board.GetRenderSource(CurrentSlide).IsManipulationEnabled = true;
	}

	private bool IsAnyTouchPointOnSlide(IEnumerable<IManipulator> manipulators)
		=> manipulators.Select(x => CurrentSlide.HitElement(x.GetPosition(CurrentSlide)))
			.Any(x => x is null);

	private bool IsAnyTouchPointOnElement(IEnumerable<IManipulator> manipulators)
		=> manipulators.Select(x => CurrentSlide.HitElement(x.GetPosition(CurrentSlide), level: ElementHitTestLevel.Always))
			.Any(x => x is not null);

	private bool IsAnyTouchPointOnSelectionBox(IEnumerable<IManipulator> manipulators)
	{
		// With no selection operators nothing can be hit; otherwise a touch counts when its slide
		// position lies inside any box's Bounds.
		var boxes = CurrentSlide.GetSelectionOperators().ToArray();
		if (!boxes.Any())
		{
			return false;
		}

		var points = manipulators.Select(x => x.GetPosition(CurrentSlide));
		return points.Any(p => boxes.Any(b => b.Bounds.Contains(p)));
	}

	public ManipulationGestureSettings Settings => GetSetting<ManipulationGestureSettings>();
}
