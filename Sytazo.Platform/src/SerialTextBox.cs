/*
 * A templated control whose input is an internal TextBox, created with the control and held in a
 * Grid; when the template is applied, the Grid becomes the content of a ContentPresenter.
 * SerialCode reads and writes that TextBox, and each text change raises SerialCodeChanged.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Sytazo.Windows.Trees;

namespace Sytazo.Platform
{
	[TemplatePart(Name = SerialHostTemplateName, Type = typeof(ContentPresenter))]
	public class SerialTextBox : Control
	{
		public static readonly DependencyProperty BreakPositionsProperty = DependencyProperty.Register("BreakPositions", typeof(IEnumerable<int>), typeof(SerialTextBox), new PropertyMetadata(null));

		static SerialTextBox()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(SerialTextBox), new FrameworkPropertyMetadata(typeof(SerialTextBox)));
		}

		public string SerialCode
		{
			get { return _serialTextBox.Text; }
			// The value is trimmed before storing; a null value throws NullReferenceException from
			// Trim.
			set { _serialTextBox.Text = value.Trim(); }
		}

		public IEnumerable<int> BreakPositions
		{
			get { return (IEnumerable<int>) GetValue(BreakPositionsProperty); }
			set { SetValue(BreakPositionsProperty, value); }
		}

		public event EventHandler SerialCodeChanged;

		protected virtual void OnSerialCodeChanged()
		{
            var handler = SerialCodeChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
		}

		#region ContentLoad

		public override void OnApplyTemplate()
		{
			// Looks up PART_SerialHost by name and otherwise falls back to FindVisualDescendant;
			// if neither yields a presenter, the TextBox is not shown, though SerialCode still
			// works.
			_serialHost = Template.FindName(SerialHostTemplateName, this) as ContentPresenter;

			if(_serialHost == null)
			{
				_serialHost = this.FindVisualDescendant<ContentPresenter>();
			}

						if(_serialHost != null)
			{
				_serialHost.Content = _serialTextPanel;
			}
		}

		private const string SerialHostTemplateName = "PART_SerialHost";


		private readonly Grid _serialTextPanel = new Grid();
		private ContentPresenter _serialHost;
		private readonly TextBox _serialTextBox;

		public SerialTextBox()
		{
            _serialTextBox = new TextBox();
		    // Because this hooks TextChanged, setting SerialCode from code to a different text
		    // raises SerialCodeChanged just as typing does.
		    _serialTextBox.TextChanged += (sender, args) => OnSerialCodeChanged();
			_serialTextPanel.Children.Add(_serialTextBox);
		}

		protected override void OnGotFocus(RoutedEventArgs e)
		{
			base.OnGotFocus(e);
			// Passes focus to the inner TextBox so keystrokes go to it.
			_serialTextBox.Focus();
		}

		#endregion
	}
}
