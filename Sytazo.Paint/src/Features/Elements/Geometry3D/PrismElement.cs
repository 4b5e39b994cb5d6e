/*
 * Prism element that turns off Z resizing, binds its Geometry3DSize two-way to the prism's Radius
 * and Height through RadiusHeightToSizeConverter, and adds SideCount to what is saved and
 * restored.
 */
using System.Windows;
using System.Windows.Data;
using Sytazo.Paint.Features.Storage.SaveInfo;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    public class PrismElement : Geometry3DElement<PrismVisual3D, PrismSaveInfo>
    {
        public PrismElement()
        {
            Viewport3D.IsZResizingEnabled = false;
            // The inner paths are built from the dependency property identifiers instead of
            // property names; the modes and converter are the same as in the cone and cylinder
            // elements.
            SetBinding(Geometry3DElement.Geometry3DSizeProperty, new MultiBinding
            {
                Bindings =
                {
                    new Binding
                    {
                        Source = Geometry3D,
                        Mode = BindingMode.TwoWay,
                        Path = new PropertyPath(PrismVisual3D.RadiusProperty),
                    },
                    new Binding
                    {
                        Source = Geometry3D,
                        Mode = BindingMode.TwoWay,
                        Path =  new PropertyPath(PrismVisual3D.HeightProperty),
                    },
                },
                Mode = BindingMode.TwoWay,
                Converter = new RadiusHeightToSizeConverter(),
            });
        }

        /// <summary>
        /// The base class restores its shared state first, then SideCount is copied onto the prism
        /// so it regains its saved number of sides.
        /// </summary>
        public override void SetSaveInfo(PrismSaveInfo saveInfo)
        {
            base.SetSaveInfo(saveInfo);
            Geometry3D.SideCount = saveInfo.SideCount;
        }

        /// <summary>
        /// The base class fills the info, then SideCount is added so that SetSaveInfo can restore
        /// it later.
        /// </summary>
        public override PrismSaveInfo GetSaveInfo()
        {
            PrismSaveInfo info = base.GetSaveInfo();
            info.SideCount = Geometry3D.SideCount;
            return info;
        }
    }
}
