/*
 * Classifies a vector as pointing left, right, up or down when its unsigned angle to that unit
 * vector is within a tolerance in degrees.
 */
namespace Sytazo.Paint
{
	using System;
	using System.Windows;

	internal static class VectorExtensions
	{
		private const double DefaultDeviationAngle = 45;

		private static readonly Vector LeftVector = new Vector(-1, 0);
		private static readonly Vector RightVector = new Vector(1, 0);
		/// <summary>
		/// Up is negative y because WPF screen coordinates grow downward.
		/// </summary>
		private static readonly Vector UpVector = new Vector(0, -1);
		private static readonly Vector DownVector = new Vector(0, 1);

		public static bool IsTowardLeft(this Vector vector, double deviationAngle = DefaultDeviationAngle)
		{
			// Abs makes the signed AngleBetween result unsigned; with the default 45, (-1,-1) is
			// exactly 45° from both left and up, so both tests pass.
			return Math.Abs(Vector.AngleBetween(vector, LeftVector)) <= deviationAngle;
		}

		public static bool IsTowardRight(this Vector vector, double deviationAngle = DefaultDeviationAngle)
		{
			return Math.Abs(Vector.AngleBetween(vector, RightVector)) <= deviationAngle;
		}

		public static bool IsTowardUp(this Vector vector, double deviationAngle = DefaultDeviationAngle)
		{
			return Math.Abs(Vector.AngleBetween(vector, UpVector)) <= deviationAngle;
		}

		public static bool IsTowardDown(this Vector vector, double deviationAngle = DefaultDeviationAngle)
		{
			return Math.Abs(Vector.AngleBetween(vector, DownVector)) <= deviationAngle;
		}
	}
}
