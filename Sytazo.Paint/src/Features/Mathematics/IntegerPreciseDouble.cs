/*
 * Fixed-point number: a double is multiplied by a scale and truncated to an int count, so values
 * at one scale add, subtract and compare exactly. At scale 100, 1.239 becomes 123 and reads back
 * as 1.23, and −1.239 becomes −123. Values are equal only when both scale and count match, so 5 at
 * scale 10 and 50 at scale 100 differ, although both read as 0.5.
 */
using System;

namespace Sytazo.Paint.Features.Mathematics;

public readonly struct IntegerPreciseDouble
{
	private readonly double _scale;

	private readonly int _value;

	public double Scale => _scale;

	public IntegerPreciseDouble(double value, double scale)
	{
		_scale = scale;
		// The cast truncates toward zero, dropping any fraction below 1/scale.
		_value = (int)(value * scale);
	}

	public IntegerPreciseDouble(int value, double scale)
	{
		_scale = scale;
		_value = value;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
	public double ToDouble()
	{
		return _value / Scale;
	}

	public override bool Equals(object obj)
	{
		if (obj is IntegerPreciseDouble integerPreciseDouble && _scale == integerPreciseDouble._scale)
		{
			return _value == integerPreciseDouble._value;
		}
		return false;
	}

	public override int GetHashCode()
	{
		return (unchecked(-1969771525 * -1521134295) + _scale.GetHashCode()) * -1521134295 + _value.GetHashCode();
	}

	public override string ToString()
	{
		return $"{_value} ({ToDouble().ToString(System.Globalization.CultureInfo.InvariantCulture)})";
	}

	public static explicit operator int(IntegerPreciseDouble value)
	{
		return value._value;
	}

	public static explicit operator double(IntegerPreciseDouble value)
	{
		return value.ToDouble();
	}

	public static IntegerPreciseDouble operator +(IntegerPreciseDouble left, IntegerPreciseDouble right)
	{
		// Addition and subtraction need matching scales and throw ArgumentException otherwise.
		if (left._scale == right._scale)
		{
			return new IntegerPreciseDouble(left._value + right._value, left._scale);
		}
		throw new ArgumentException("只有倍数相等的两个 TolerancePreciseDouble 才可以进行加法运算。");
	}

	public static IntegerPreciseDouble operator -(IntegerPreciseDouble left, IntegerPreciseDouble right)
	{
		if (left._scale == right._scale)
		{
			return new IntegerPreciseDouble(left._value - right._value, left._scale);
		}
		throw new ArgumentException("只有倍数相等的两个 TolerancePreciseDouble 才可以进行加法运算。");
	}

	public static IntegerPreciseDouble operator -(IntegerPreciseDouble value)
	{
		return new IntegerPreciseDouble(-value._value, value._scale);
	}

	/// <summary>
	/// Compares the raw count, not the scaled value, so comparing with 0 tests the sign.
	/// </summary>
	public static bool operator >(IntegerPreciseDouble left, int right)
	{
		return left._value > right;
	}

	public static bool operator <(IntegerPreciseDouble left, int right)
	{
		return left._value < right;
	}

	public static bool operator >(IntegerPreciseDouble left, IntegerPreciseDouble right)
	{
		if (left._scale == right._scale)
		{
			return left._value > right._value;
		}
		// Different scales fall back to comparing the converted doubles.
		return left.ToDouble() > right.ToDouble();
	}

	public static bool operator <(IntegerPreciseDouble left, IntegerPreciseDouble right)
	{
		if (left._scale == right._scale)
		{
			return left._value < right._value;
		}
		return left.ToDouble() < right.ToDouble();
	}

	public static bool operator ==(IntegerPreciseDouble left, IntegerPreciseDouble right)
	{
		return left.Equals(right);
	}

	public static bool operator !=(IntegerPreciseDouble left, IntegerPreciseDouble right)
	{
		return !(left == right);
	}
}
