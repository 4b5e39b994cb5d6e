/*
 * Records an element's old and new logical origin points as an undoable element operation. Redo
 * and undo write the matching point back, then reselect the element on its slide.
 */
using System.Windows;
using Sytazo.Diagnostics;
using Sytazo.Paint.Framework;
using Sytazo.Windows;

namespace Sytazo.Paint.Features.SelectionBoxs
{
	internal class ChangeOriginOperation : Framework.Operations.ElementOperation
	{
		private readonly Point _oldValue;
		private readonly Point _newValue;
		private readonly Element _element;

		public ChangeOriginOperation( Element element, Point oldValue, Point newValue ) : base( element )
		{
			_oldValue = oldValue;
			_newValue = newValue;
			_element = element;
		}
		protected override void OnRedo()
		{
			_element.LogicalOriginPoint = _newValue;
			// Redo finds the slide by walking visual ancestors and silently skips reselection when
			// the element is not on any slide.
			Slide slide = _element.VisualAncestor<Slide>();
			if( slide is null )
			{
				return;
			}
			slide.Reselect( _element );
		}
		protected override void OnUndo()
		{
			_element.LogicalOriginPoint = _oldValue;
			Slide slide = GetSlide();
			// Undo takes the slide from the base GetSlide and reselects only when that slide is
			// its Board's current slide. The cast expects the slide's Parent to be a Board.
			if( Equals( ( (Board)slide.Parent ).CurrentSlide, slide ) )
			{
				slide.Reselect( _element );
			}
		}
	}
}
