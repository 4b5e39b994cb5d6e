/*
 * Cube element whose Geometry3DSize is bound two-way directly to the cube's Size, so resizing
 * either one updates the other.
 */
using System.Windows.Data;
using Sytazo.Paint.Features.Storage.SaveInfo;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    public class CubeElement : Geometry3DElement<CubeVisual3D, CubeSaveInfo>
    {
        public CubeElement()
        {
            SetBinding(Geometry3DElement.Geometry3DSizeProperty, new Binding(nameof(CubeVisual3D.Size))
            {
                Source = Geometry3D,
                Mode = BindingMode.TwoWay,
            });
        }
    }
}
