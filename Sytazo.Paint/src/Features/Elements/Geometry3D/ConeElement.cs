/*
 * Cone element that turns off Z resizing on its viewport and keeps its Geometry3DSize in step with
 * the cone's Radius and Height through RadiusHeightToSizeConverter.
 */
using System.Windows;
using System.Windows.Data;
using Sytazo.Paint.Features.Storage.SaveInfo;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    public class ConeElement : Geometry3DElement<ConeVisual3D, ConeSaveInfo>
    {
        public ConeElement()
        {
            Viewport3D.IsZResizingEnabled = false;
            // The MultiBinding and both inner bindings are TwoWay, so a size change is converted
            // back into Radius and Height, and a change to either property updates the size.
            SetBinding(Geometry3DElement.Geometry3DSizeProperty, new MultiBinding
            {
                Bindings =
                {
                    new Binding(nameof(ConeVisual3D.Radius))
                    {
                        Source = Geometry3D,
                        Mode = BindingMode.TwoWay,
                    },
                    new Binding(nameof(ConeVisual3D.Height))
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
