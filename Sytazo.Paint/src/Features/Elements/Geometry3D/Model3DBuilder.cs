/*
 * Builds a latitude–longitude sphere mesh around a given centre. Vertices are laid out row by row
 * from the top pole to the bottom pole, and each row sweeps longitude from -180° to 180°. A second
 * pass joins each pair of neighbouring rows into quads of two triangles. Positions, normals and
 * texture coordinates are filled in the same order, so one index addresses all three.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    public static class Model3DBuilder
    {
        /// <summary>
        /// 18 rows of 10° latitude, and longitude uses twice as many 10° steps; with these counts
        /// the mesh has 19 × 37 = 703 vertices and 18 × 36 × 2 = 1296 triangles.
        /// </summary>
        private static int nLatitude = 18;

        public static GeometryModel3D BuildSphere(Point3D center, double radius)
        {
            int nLongitude = nLatitude * 2;

            Int32Collection triangleIndices = new Int32Collection();
            Point3DCollection positions = new Point3DCollection();
            Vector3DCollection normals = new Vector3DCollection();
            PointCollection textureCoordinates = new PointCollection();

            double dStartLatitude = 90.0;
            double dEndLatitude = -90.0;
            double dStartLongitude = -180.0;
            double dLongitudeRange = 360.0;

            //Compute sphere points with given dimensions, row by row from the top.
            for (int I = 0; I <= nLatitude; I++)
            {
                double latDegree = dStartLatitude - I*(dStartLatitude - dEndLatitude)/nLatitude;
                double latRad = Math.PI*latDegree/180.0;
                double dz = radius*Math.Sin(latRad);
                double cosLatitude = Math.Cos(latRad);

                // J runs up to nLongitude inclusive, so the first and last columns share positions
                // but get texture u values of 0 and 1, letting the texture wrap once around the
                // seam.
                for (int J = 0; J <= nLongitude; J++)
                {
                    double longDegree = dStartLongitude + J*dLongitudeRange/nLongitude;
                    double longRad = Math.PI*longDegree/180.0;

                    double x = radius*cosLatitude*Math.Sin(longRad);
                    double y = radius*cosLatitude*Math.Cos(longRad);

                    // The latitude height goes into Y and the second horizontal term into Z, so
                    // the poles sit on the Y axis; the unnormalised offset from the centre doubles
                    // as the outward normal.
                    Vector3D dir = new Vector3D(x, dz, y);
                    positions.Add(center + dir);
                    normals.Add(dir);

                    // v is 0 on the top row and 1 on the bottom row.
                    textureCoordinates.Add(new Point(J/((double) nLongitude), I/((double) nLatitude)));
                }
            }

            for (int i = 0; i < nLatitude; i++)
            {
                // Each row holds nLongitude + 1 vertices, so k1 is the first index of row i and k2
                // the first index of the row below it.
                int k1 = i*(nLongitude + 1);
                int k2 = k1 + nLongitude + 1;
                for (int j = 0; j < nLongitude; j++)
                {
                    // Both triangles wind counter-clockwise when seen from outside, so WPF treats
                    // the outer side as the front face.
                    triangleIndices.Add(k1 + j);
                    triangleIndices.Add(k2 + j);
                    triangleIndices.Add(k2 + j + 1);

                    triangleIndices.Add(k1 + j);
                    triangleIndices.Add(k2 + j + 1);
                    triangleIndices.Add(k1 + j + 1);
                }
            }

            //Allocate the geometry and define its triangles and points.
            var mesh = new MeshGeometry3D
            {
                Positions = positions,
                TriangleIndices = triangleIndices,
                Normals = normals,
                TextureCoordinates = textureCoordinates
            };

            var geometry = new GeometryModel3D
            {
                Geometry = mesh
            };

            return geometry;
        }
    }
}
