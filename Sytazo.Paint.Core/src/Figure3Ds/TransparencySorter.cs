/*
 * Reorders the children of a Model3DGroup so the farthest models come first, for drawing
 * transparent content back to front. Each child's distance is measured from the camera to the
 * centre of its bounding box. The children collection is then cleared and refilled in sorted
 * order. The class also defines a string-valued attached "Tag" property, with plain and
 * GeometryModel3D extension accessors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Figure3Ds {
    /// <summary>
    /// 提供对3D图形的透明位置排序。
    /// </summary>
    public static class TransparencySorter {
        #region 静态方法:sort
        public static void SortByCameraDistance(Model3DGroup group, Point3D cameraPosition) {
            // validate and get direct access
            Model3DCollection alcc = group.Children;
            // An empty group is rejected with ArgumentException instead of being left unchanged.
            if (!alcc.Any()) {
                throw new ArgumentException(
                    "Model3DGroup has no children for transparency sorting.");
            }

            // Linq sequence to calculate model distance from camera
            var modelDistances = from model in alcc
                                 let bounds = model.Bounds
                                 select new {
                                     model,
                                     bounds,
                                     distance = Point3D.Subtract(cameraPosition,
                                    new Point3D(bounds.X + bounds.SizeX / 2, bounds.Y + bounds.SizeY / 2, bounds.Z + bounds.SizeZ / 2)).Length
                                 };

            SortDirection sortDirection = SortDirection.FarToNear;
            // We want to paint far away stuff first...
            List<ModelDistance> distList = modelDistances.Select(item => new ModelDistance(item.model, item.distance)).ToList();

            // Both sorts order by descending distance, so the farthest model ends up first.
            // List.Sort is not stable, so models at equal distance may swap places.
            distList.Sort(new DistanceComparer(sortDirection));
            distList.Sort(new DistanceComparer(SortDirection.FarToNear));
            // ... and paint the stuff.
            alcc.Clear();
            foreach (var item in distList) {
                alcc.Add(item.Model);
            }
        }
        #endregion

        #region 内部类:从近倒远
        /// <summary>
        /// Pairs a model with its precomputed camera distance so the comparer does not recompute
        /// bounds.
        /// </summary>
        private class ModelDistance {
            internal readonly Model3D Model;
            internal readonly double Distance;

            internal ModelDistance(Model3D model, double distance) {
                Model = model;
                Distance = distance;
            }
        }
        #endregion

        #region 内部类:比较器
        private class DistanceComparer : IComparer<ModelDistance>
        {
            private readonly SortDirection _sortDirection;

            internal DistanceComparer(SortDirection sortDirection) {
                _sortDirection = sortDirection;
            }
            /// <summary>
            /// Distances are scaled by 1000 and the difference is truncated to int, so models
            /// closer than 0.001 apart compare equal. For example, x=2.0 and y=3.5 under FarToNear
            /// return 3500-2000=1500, which places y before x.
            /// </summary>
            int IComparer<ModelDistance>.Compare(ModelDistance x, ModelDistance y) {
                double xDistance = x.Distance * 1000, yDistance = y.Distance * 1000;
                return (int)(_sortDirection == SortDirection.FarToNear ?
                    yDistance - xDistance : xDistance - yDistance);
            }
        }
        #endregion 内部类:比较器

        #region 内部类:方向(从近到远|从远到近)
        private enum SortDirection {
            NearToFar,
            FarToNear
        }
        #endregion 内部类:方向(从近到远|从远到近)

        #region 依赖属性:标签
        /// <summary>
        /// The attached property is registered with a null default. GetTag returns null for
        /// elements where it was never set.
        /// </summary>
        public static readonly DependencyProperty TagProperty =
            DependencyProperty.RegisterAttached("Tag", typeof(string), typeof(TransparencySorter),
                new PropertyMetadata(null));

        public static void SetTag(DependencyObject element, string value) {
            element.SetValue(TagProperty, value);
        }

        public static string GetTag(DependencyObject element) {
            return (string)element.GetValue(TagProperty);
        }

        /// <summary>
        /// These extension overloads forward to the DependencyObject versions, so tags can be read
        /// and written fluently on GeometryModel3D instances.
        /// </summary>
        public static void SetTag(this GeometryModel3D element, string value) {
            SetTag((DependencyObject)element, value);
        }

        public static string GetTag(this GeometryModel3D element) {
            return GetTag((DependencyObject)element);
        }
        #endregion
    }
}
