/*
 * When OnBoundsChanged runs, scrolls the board through the translator so the element's new bounds
 * come into view, then notifies OnChanged listeners.
 */
using System;
using System.Windows;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features.Controls.Navigation.AttractiveSpotTranslator;

internal class BoundsChangedTranslator
{
	private readonly Element _element;

	public Element Element => _element;

	private IBoardTranslator BoardTranslator => _boardTranslator;

	private BoardBoundsCalculator Calculator => _calculator;

	private Rect OldBounds => _oldBounds;

	private Rect NewBounds => _newBounds;

	public event EventHandler? OnChanged;

	private readonly IBoardTranslator _boardTranslator;

	private readonly BoardBoundsCalculator _calculator;

	private readonly Rect _oldBounds;

	private readonly Rect _newBounds;

	public BoundsChangedTranslator(Element element, Rect oldBounds, Rect newBounds, IBoardTranslator boardTranslator, BoardBoundsCalculator calculator)
	{
		_element = element;
		_oldBounds = oldBounds;
		_newBounds = newBounds;
		_calculator = calculator;
		_boardTranslator = boardTranslator;
	}

	public void OnBoundsChanged()
	{
		Rect newBounds = NewBounds;
		Vector vector = Calculator.TranslateToBounds(newBounds);
		// When TranslateToBounds asks for no move, RecycleArea's correction is used instead.
		if (vector == default(Vector))
		{
			vector = Calculator.RecycleArea();
		}
		BoardTranslator.Translate(vector);
		// Raised with null event data.
		this.OnChanged?.Invoke(this, null!);
	}
}
