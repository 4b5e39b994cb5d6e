/*
 * Mode is an InputProcessor that records whether it is switched on. When its ModeSettings disable
 * element interaction, it disables the HitTestController on switch-on and restores it on
 * switch-off. SwitchOn and SwitchOff are sealed, so subclasses extend OnSwitchOn and OnSwitchOff
 * instead. A move from a device that has no recorded down is turned into a down here.
 */
using System;
using System.ComponentModel;
using Sytazo.Diagnostics;

namespace Sytazo.Paint.Framework
{
	/// <summary>
	/// 模式。
	/// </summary>
	public abstract class Mode : InputProcessor, IElementInteractionEnabled
	{
		[Obsolete("请使用 InputLockedSettings.IsModeLocked 代替", true), EditorBrowsable(EditorBrowsableState.Never)]
		public static bool IsModeLocked { get; set; }

		private bool isOn;

		private readonly bool legacyElementInteractionEnabled;

		private readonly bool isTouchCursorVisible = true; 

		[DefaultValue(true)]
		private readonly bool isElementInteractionEnabled = true;

		protected Mode()
		{
		}

		protected Mode(ModeSettings modeSettings) : this()
		{
			// Settings are copied once at construction; the parameterless constructor keeps
			// interaction enabled and the touch cursor visible.
			this.isElementInteractionEnabled = modeSettings.IsElementInteractionEnabled;
			this.isTouchCursorVisible = modeSettings.IsTouchCursorVisible;
		}

		/// <summary>
		/// 获取一个值，该值指示切换到了当前模式。
		/// </summary>
		protected internal bool IsOn
		{
			get { return this.isOn; }
			private set { this.isOn = value; }
		}

		public sealed override void SwitchOn()
		{
			this.IsOn = true;

			// 在基类构造函数行为之后，禁用图元交互。
			void CheckElementInteractionEnabled()
			{
				// When interaction is disabled, HitTestController must be assigned before SwitchOn
				// or this call fails on null.
				if (this.CurrentSlide != null && !this.isElementInteractionEnabled)
				{
					this.HitTestController.Disable();
				}
			}

			CheckElementInteractionEnabled();

			base.SwitchOn();
		}

		public sealed override void SwitchOff()
		{
			try
			{
				if (this.CurrentSlide != null && !this.isElementInteractionEnabled)
				{
					// Restored before base.SwitchOff, the reverse of SwitchOn; the finally block
					// makes IsOn false even if this call or base.SwitchOff throws.
					this.HitTestController.Restore();
				}

				base.SwitchOff();
			}
			finally
			{
				this.IsOn = false;
			}
		}

		protected override void OnDeviceDown(ModeInputEventArgs e)
		{
			if (this.IsInputLocked)
			{
				return;
			}
			base.OnDeviceDown(e);
		}

		protected override void OnDeviceMove(ModeInputEventArgs e)
		{
			// 如果模式被新打开，而且手指已经触摸了幻灯片
			if (!this.ContainsDevice(e.Id))
			{
				if (!this.IsInputLocked)
				{
					this.RaiseDeviceDown(e);
				}
				return;
			}
			base.OnDeviceMove(e);
		}

		protected override void OnDeviceUp(ModeInputEventArgs e)
		{
			if (this.IsInputLocked)
			{
				return;
			}
			base.OnDeviceUp(e);
		}

		/// <summary>
		/// 获取一个值，该值指示是否允许进行图元交互操作。为 <c>false</c> 时，那么此类型将禁用掉所有幻灯片图元的进行交互操作（如命中和框选）。
		/// </summary>
		[Obsolete("因为这个属性只能在构造设置，所以请在构造调用带 ModeSettings 参数的 Mode 的构造函数传入设置。", true), EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsElementInteractionEnabled => this.legacyElementInteractionEnabled;

		/// <summary>
		/// 获取一个值，该值指示当前模式是否显示触控光标，默认显示。
		/// </summary>
		private bool IsTouchCursorVisible => this.isTouchCursorVisible;

		protected internal IModeHitTestController HitTestController { get; set; }


		bool IElementInteractionEnabled.IsElementInteractionEnabled => this.isElementInteractionEnabled;


    }
}
