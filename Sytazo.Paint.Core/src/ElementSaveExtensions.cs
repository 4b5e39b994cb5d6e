/*
 * Converts elements to and from one SaveInfo that holds a package per savable element, and clones
 * elements by sending them through that round trip.
 */
namespace Sytazo.Paint
{
	using System.Collections.Generic;
	using System.Linq;

	using Sytazo.Windows;
	using Sytazo.Windows.Storage;

	public static class ElementSaveExtensions
	{
		public static SaveInfo ToSaveInfo(this IEnumerable<IElement> elements)
		{
			// Elements that do not implement ISavable are skipped, so they are neither saved nor
			// cloned.
			var packages = from el in elements.OfType<ISavable>() select el.GetObjectData();
			var info = new SaveInfo(null);
			info.AddPackages(packages);
			return info;
		}

		public static IElement[] ToElements(this SaveInfo saveInfo)
		{
			// Packages whose object is not an IElement are silently dropped.
			return saveInfo.PackageCollection.Select(x => x.ToObject()).OfType<IElement>().ToArray();
		}

		public static IElement[] CloneElements(this IEnumerable<IElement> elements)
		{
			var saveInfo = elements.GetSortedElements().ToSaveInfo();
			var newElements = saveInfo.ToElements().With(x => ElementProperty.CopyExtensions(x, saveInfo.GetHashCode()));
			return newElements.ToArray();
		}
	}
}
