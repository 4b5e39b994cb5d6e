/*
 * Hosts a cuboid visual in a 3D element and binds the element's size two-way straight to the
 * visual's Size, with no converter.
 */
using System.Windows.Data;
using System.Windows.Media.Media3D;
using Sytazo.Windows.Annotations;

namespace Sytazo.Paint.Geometry3D
{
/// <summary>
/// 3D 长方体控件
/// </summary>
[ClassProxy(typeof (CubeVisual3D))]
public class CubeElement : Geometry3DElement<CubeVisual3D, CubeSaveInfo>
{
	public CubeElement()
	{
		SetBinding(
			Geometry3DSizeProperty,
			new Binding("Size") { Source = Geometry3D, Mode = BindingMode.TwoWay }
		);
	}
}
}
