/*
 * Absolute value, distance, minimum and maximum for fixed-point values, built on their operators.
 */
namespace Sytazo.Paint.Features.Mathematics;

public static class IntegerPreciseMath
{
	public static IntegerPreciseDouble Distance(IntegerPreciseDouble left, IntegerPreciseDouble right)
	{
		// Subtraction throws ArgumentException when the scales differ.
		IntegerPreciseDouble integerPreciseDouble = left - right;
		if (!(integerPreciseDouble > 0))
		{
			return -integerPreciseDouble;
		}
		return integerPreciseDouble;
	}

	public static IntegerPreciseDouble Abs(IntegerPreciseDouble value)
	{
		if (!(value > 0))
		{
			return -value;
		}
		return value;
	}

	public static IntegerPreciseDouble Min(IntegerPreciseDouble left, IntegerPreciseDouble right)
	{
		// On a tie, the right argument is returned.
		if (!(left < right))
		{
			return right;
		}
		return left;
	}

	public static IntegerPreciseDouble Max(IntegerPreciseDouble left, IntegerPreciseDouble right)
	{
		if (!(left > right))
		{
			return right;
		}
		return left;
	}
}
