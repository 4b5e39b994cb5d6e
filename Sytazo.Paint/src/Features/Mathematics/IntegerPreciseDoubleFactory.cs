/*
 * Fixes one scale and builds fixed-point doubles, points and rects with it, so everything it
 * creates shares that scale. Convert multiplies real values by the scale; Create takes counts that
 * are already scaled, e.g. Create(150) at scale 100 reads as 1.5.
 */
using System.Windows;

namespace Sytazo.Paint.Features.Mathematics;

public class IntegerPreciseDoubleFactory
{
	private readonly double _scale;

	private readonly IntegerPreciseDouble _minValue;

	private readonly IntegerPreciseDouble _maxValue;

	public IntegerPreciseDouble MinValue => _minValue;

	public IntegerPreciseDouble MaxValue => _maxValue;

	public IntegerPreciseDoubleFactory(double scale)
	{
		_scale = scale;
		// Bounds are the int extremes at this scale.
		_minValue = new IntegerPreciseDouble(int.MinValue, scale);
		_maxValue = new IntegerPreciseDouble(int.MaxValue, scale);
	}

	public IntegerPreciseDouble Convert(double value)
	{
		return new IntegerPreciseDouble(value, _scale);
	}

	public IntegerPrecisePoint Convert(Point point)
	{
		return new IntegerPrecisePoint(point, _scale);
	}

	public IntegerPreciseRect Convert(Rect rect)
	{
		return new IntegerPreciseRect(rect, _scale);
	}

	public IntegerPreciseDouble Create(int value)
	{
		return new IntegerPreciseDouble(value, _scale);
	}

	public IntegerPrecisePoint Create(int x, int y)
	{
		return new IntegerPrecisePoint(x, y, _scale);
	}

	public IntegerPreciseRect Create(int x, int y, int width, int height)
	{
		return new IntegerPreciseRect(x, y, width, height, _scale);
	}
}
