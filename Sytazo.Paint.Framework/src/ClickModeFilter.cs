using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework.Controls;
using System;
using System.ComponentModel;
using System.Windows;

namespace Sytazo.Paint.Framework
{
	/// <summary>
	/// 使系统进入一种不可做任何操作的模式（一种什么都不做的 Mode）并且只会取激活这个什么都不做的 <see cref="Mode"/> 的 <see cref="ActiveModeFilter"/> 的基类。
	/// </summary>
	public abstract class ClickModeFilter : Filter
	{
		/// <summary>
		/// 提供什么都不做的 <see cref="Mode"/>。
		/// </summary>
		private class NothingMode : Mode
		{
			/// <summary>
			/// One shared instance is used by every ClickModeFilter, so a controller holding this
			/// mode cannot tell which filter set it.
			/// </summary>
			private static readonly NothingMode _instance = new NothingMode();
			/// <summary>
			/// 获取此类的实例。
			/// </summary>
			internal static NothingMode Instance
			{
				get { return _instance; }
			}
		}

		/// <summary>
		/// <see cref="ClickModeFilter"/> 所控制的什么都不做的 <see cref="Mode"/>。
		/// </summary>
		private readonly Mode _nothingMode = NothingMode.Instance;

		/// <summary>
		/// 获取或设置当前模式是否允许用户操作，如果设置为 <c>false</c> 那么用户在当前模式下的任何输入（如点击、涂鸦、选中）都将被忽略。
		/// </summary>
		[DefaultValue(true)]
		protected bool IsCurrentModeEnabled
		{
			get { return _isCurrentModeEnabled; }
			set 
			{
				// Setting the value it already holds returns early, so the controller is not
				// touched again.
				if (_isCurrentModeEnabled == value)
				{
					return;
				}
				_isCurrentModeEnabled = value;
				if(value == true)
				{
					// Re-enabling invalidates the controller whatever mode it holds at that
					// moment, not only the nothing mode.
					ActiveModeController.InvalidateActiveMode();
				}
				else
				{
					ActiveModeController.SetActiveMode(_nothingMode);
				}
			}
		}
		private bool _isCurrentModeEnabled = true;

		/// <summary>
		/// 获取一个值，指示是否允许当前幻灯片交互。
		/// </summary>
		/// <returns>如果无法获取默认返回值 <see langword="false"/>，<see langword="true"/> 表示允许交互，<see langword="false"/> 表示不允许交互。</returns>
		protected bool? IsElementInteractionEnabled
		{
			get
			{
				// Null means the hit-test visibility could not be determined.
				return ElementHitTester.IsHitTestVisible(CurrentSlide, ElementHitTestLevel.Normal);
			}
		}

		/// <summary>
		/// 获取指定点的交互按钮。
		/// </summary>
		/// <param name="slide">要检测的 <see cref="Slide"/>。</param>
		/// <param name="hitPoint">要检测的 <see cref="Point"/>。</param>
		/// <param name="level">要检测的 <see cref="ElementHitTestLevel"/>。</param>
		/// <returns>如果存在交互按钮则返回对应的 <see cref="InteractiveButton"/>，否则返回 <see langword="null"/>。</returns>
		[Pure, CanBeNull]
		protected static InteractiveButton HitInteractiveButton([NotNull]Slide slide, Point hitPoint, ElementHitTestLevel level = ElementHitTestLevel.Normal)
		{
			return ElementHitTester.HitInteractiveButton(slide, hitPoint, level);
		}

		/// <summary>
		/// 执行指定交互按钮上所绑定命令的单击操作。
		/// </summary>
		/// <param name="button">要执行单击操作的 <see cref="InteractiveButton"/>。</param>
		protected void PerformClick([NotNull]InteractiveButton button)
		{
			if (button == null)
			{
				throw new ArgumentNullException("button");
			}
			button.PerformClick();
		}
	}
}
