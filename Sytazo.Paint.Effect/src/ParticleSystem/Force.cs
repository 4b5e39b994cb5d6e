/*
 * Declares a Force base class and three subclasses, none of which has any members.
 */
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Effect.ParticleSystem
{
	public abstract class Force
	{
	}

	public class Drag : Force
	{
	}

	public class Gravity : Force
	{
	}

	public class Spring : Force
	{
	}
}
