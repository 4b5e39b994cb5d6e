/*
 * Fixed-point 2D point: each coordinate is multiplied by the scale and truncated to an int. GetX
 * and GetY rewrap those counts as IntegerPreciseDouble values at the same scale. At scale 10,
 * (1.27, −0.35) stores 12 and −3 and reads back as (1.2, −0.3).
 */
using System.Windows;

namespace Sytazo.Paint.Features.Mathematics;

public readonly struct IntegerPrecisePoint
{
	private readonly double _scale;

	private readonly int _x;

	private readonly int _y;

	public double Scale => _scale;

	/// <summary>
	/// Raw scaled count, not the coordinate; GetX or ToPoint give the real value.
	/// </summary>
	public int X => _x;

	public int Y => _y;

	public IntegerPrecisePoint(Point point, double scale)
	{
		_scale = scale;
		_x = (int)(point.X * scale);
		_y = (int)(point.Y * scale);
	}

	public IntegerPrecisePoint(int x, int y, double scale)
	{
		_scale = scale;
		_x = x;
		_y = y;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
	public IntegerPreciseDouble GetX()
	{
		return new IntegerPreciseDouble(_x, _scale);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
	public IntegerPreciseDouble GetY()
	{
		return new IntegerPreciseDouble(_y, _scale);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
	public Point ToPoint()
	{
		return new Point(GetX().ToDouble(), GetY().ToDouble());
	}

	public override bool Equals(object obj)
	{
		// Equal only when the scale and both counts match.
		if (obj is IntegerPrecisePoint integerPrecisePoint && _scale == integerPrecisePoint._scale && _x == integerPrecisePoint._x)
		{
			return _y == integerPrecisePoint._y;
		}
		return false;
	}

	public override int GetHashCode()
	{
		return ((unchecked(498433907 * -1521134295) + _scale.GetHashCode()) * -1521134295 + _x.GetHashCode()) * -1521134295 + _y.GetHashCode();
	}

	public override string ToString()
	{
		Point point = ToPoint();
		// Shows the raw counts followed by the real coordinates in invariant culture.
		return $"{_x}, {_y} ({point.X.ToString(System.Globalization.CultureInfo.InvariantCulture)}, {point.Y.ToString(System.Globalization.CultureInfo.InvariantCulture)})";
	}

	public static explicit operator Point(IntegerPrecisePoint point)
	{
		return point.ToPoint();
	}

	public static bool operator ==(IntegerPrecisePoint left, IntegerPrecisePoint right)
	{
		return left.Equals(right);
	}

	public static bool operator !=(IntegerPrecisePoint left, IntegerPrecisePoint right)
	{
		return !(left == right);
	}
}
