/*
 * Pyramid element that turns off Z resizing, binds its Geometry3DSize two-way to the pyramid's
 * Radius and Height through RadiusHeightToSizeConverter, and saves and restores SideCount
 * alongside the base state.
 */
using System.Windows;
using System.Windows.Data;
using Sytazo.Paint.Features.Storage.SaveInfo;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    public class PyramidElement : Geometry3DElement<PyramidVisual3D, PyramidSaveInfo>
    {
        public PyramidElement()
        {
            Viewport3D.IsZResizingEnabled = false;
            // Paths come from the dependency property identifiers; with TwoWay at each level,
            // edits to the size flow back into both Radius and Height.
            SetBinding(Geometry3DElement.Geometry3DSizeProperty, new MultiBinding
            {
                Bindings =
                {
                    new Binding
                    {
                        Source = Geometry3D,
                        Mode = BindingMode.TwoWay,
                        Path = new PropertyPath(PyramidVisual3D.RadiusProperty),
                    },
                    new Binding
                    {
                        Source = Geometry3D,
                        Mode = BindingMode.TwoWay,
                        Path =  new PropertyPath(PyramidVisual3D.HeightProperty),
                    },
                },
                Mode = BindingMode.TwoWay,
                Converter = new RadiusHeightToSizeConverter(),
            });
        }

        /// <summary>
        /// The base state is restored before SideCount, which is then set on the pyramid from the
        /// saved info.
        /// </summary>
        public override void SetSaveInfo(PyramidSaveInfo saveInfo)
        {
            base.SetSaveInfo(saveInfo);
            Geometry3D.SideCount = saveInfo.SideCount;
        }

        /// <summary>
        /// SideCount is appended to the info built by the base class, so it round-trips with
        /// SetSaveInfo.
        /// </summary>
        public override PyramidSaveInfo GetSaveInfo()
        {
            PyramidSaveInfo info = base.GetSaveInfo();
            info.SideCount = Geometry3D.SideCount;
            return info;
        }
    }
}
