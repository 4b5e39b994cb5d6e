/*
 * Cylinder element that turns off Z resizing on its viewport and keeps its Geometry3DSize in step
 * with the cylinder's Radius and Height through RadiusHeightToSizeConverter.
 */
using System.Windows;
using System.Windows.Data;
using Sytazo.Paint.Features.Storage.SaveInfo;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    public class CylinderElement : Geometry3DElement<CylinderVisual3D, CylinderSaveInfo>
    {
        public CylinderElement()
        {
            Viewport3D.IsZResizingEnabled = false;
            // With TwoWay at every level, the converter carries values in both directions: Radius
            // and Height into a size, and a size back into both properties.
            SetBinding(Geometry3DElement.Geometry3DSizeProperty, new MultiBinding
            {
                Bindings =
                {
                    new Binding(nameof(CylinderVisual3D.Radius))
                    {
                        Source = Geometry3D,
                        Mode = BindingMode.TwoWay,
                    },
                    new Binding(nameof(CylinderVisual3D.Height))
                    {
                        Source = Geometry3D,
                        Mode = BindingMode.TwoWay,
                    },
                },
                Mode = BindingMode.TwoWay,
                Converter = new RadiusHeightToSizeConverter(),
            });
        }
    }
}
