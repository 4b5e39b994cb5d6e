/*
 * Holds the shared default lighting for 3D figures. The lights are built lazily on first read and
 * then reused.
 */
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Figure3Ds {
    public class Figure3DConfiguration {
        #region 光源
        private static Light[] _default;

        public static IEnumerable<Light> DefaultLights {
            get {
                // The array is created on the first read of DefaultLights, and every later read
                // returns that same array and the same Light instances.
                if (_default == null) {
                    _default = new Light[3];
                    // One white ambient light gives uniform base brightness, and the two
                    // directional lights below point in roughly opposite directions.
                    _default[0] = new AmbientLight(Colors.White);
                    _default[1] = new DirectionalLight {
                        Direction = new Vector3D(-4, 29, 41)
                    };
                    _default[2] = new DirectionalLight {
                        Direction = new Vector3D(74, -39, -90)
                    };
                }
                return _default;
            }
        }
        #endregion
    }
}
