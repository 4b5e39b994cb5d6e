/*
 * Hosts a cone visual in a 3D element and keeps the element's size two-way bound to the cone's
 * radius and height through a converter.
 */
using System.Windows.Data;
using System.Windows.Media.Media3D;
using Sytazo.Windows.Annotations;

namespace Sytazo.Paint.Geometry3D
{
/// <summary>
/// 3D 圆锥控件
/// </summary>
[ClassProxy(typeof (ConeVisual3D))]
public class ConeElement : Geometry3DElement<ConeVisual3D, ConeSaveInfo>
{
	public ConeElement()
	{
		// Z resizing is off, because the size binding below carries only radius and height.
		Viewport3D.IsZResizingEnabled = false;
		SetBinding(
			Geometry3DSizeProperty,
			new MultiBinding {
				Bindings = {
					new Binding("Radius") { Source = Geometry3D ,Mode = BindingMode.TwoWay},
					new Binding("Height") { Source = Geometry3D, Mode = BindingMode.TwoWay }
				},
				Mode = BindingMode.TwoWay,
				Converter = new RadiusHeightToSizeConverter()
			}
		);
	}
}
}
