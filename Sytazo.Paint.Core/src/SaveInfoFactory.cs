/*
 * Creates a SaveInfo tagged with the savable object's assembly-qualified type name.
 */
namespace Sytazo.Paint
{
	using Sytazo.Windows.Storage;

	public class SaveInfoFactory
	{
		public static SaveInfo New(ISavable savable)
		{
			return new SaveInfo(savable.GetType().AssemblyQualifiedName);
		}
	}
}
