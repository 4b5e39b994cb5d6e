/*
 * Builds, from XAML, a binding whose source is the shared AuthorizationService.State, so bound
 * properties follow activation changes through that object's PropertyChanged notifications.
 */
using System;
using Sytazo.Windows.Annotations;

namespace Sytazo.Platform
{
	public class ActivationBindingExtension : System.Windows.Markup.MarkupExtension
	{
		[System.Windows.Markup.ConstructorArgument("path")]
		public System.Windows.PropertyPath Path { get; set; }

		[System.ComponentModel.DefaultValue(null)]
		public System.Windows.Data.IValueConverter Converter { get; set; }

		public ActivationBindingExtension()
		{
		}

		public ActivationBindingExtension([NotNull] System.Windows.PropertyPath path)
			
		{
			if(path == null)
			{
				throw new ArgumentNullException("path");
			}

			Path = path;
		}

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			var binding = new System.Windows.Data.Binding
			{
				Source = AuthorizationService.State,
				Path = Path,
				Converter = Converter,
			};

			// The result comes from Binding.ProvideValue, so what is returned depends on the
			// target that serviceProvider describes rather than always being the Binding object
			// itself.
			return binding.ProvideValue(serviceProvider);
		}
	}
}
