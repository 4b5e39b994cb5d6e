/*
 * Extension methods that force a solid to refresh with IsLineVisibilitySensitive switched off or
 * on for that one update.
 */
using System.Windows;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Geometry3D
{
    public static class Geometry3DHelper
    {
        public static void ForceToUpdateIgnoringVisibility(this GeometryVisual3D geometry)
        {
            // The caller's setting is restored afterwards, so later refreshes see the flag
            // unchanged.
            var lv = geometry.IsLineVisibilitySensitive;
            geometry.IsLineVisibilitySensitive = false;
            geometry.ForceToUpdate();
            geometry.IsLineVisibilitySensitive = lv;
        }

        public static void ForceToUpdateWithVisibility(this GeometryVisual3D geometry)
        {
            var lv = geometry.IsLineVisibilitySensitive;
            geometry.IsLineVisibilitySensitive = true;
            geometry.ForceToUpdate();
            geometry.IsLineVisibilitySensitive = lv;
        }
    }
}
