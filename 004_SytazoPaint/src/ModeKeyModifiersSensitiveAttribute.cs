/*
 * Attribute for classes and interfaces that records a set of WPF modifier keys, given through its
 * constructor.
 */
using System;
using System.Windows.Input;

namespace Sytazo.Paint
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
	public sealed class ModeKeyModifiersSensitiveAttribute : Attribute
	{
		public ModifierKeys Modifiers { get; set; }

		public ModeKeyModifiersSensitiveAttribute(ModifierKeys modifiers)
		{
			Modifiers = modifiers;
		}
	}
}
