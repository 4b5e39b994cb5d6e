/*
 * Copies the state shared by all elements (id, bounds, rotation, transform, erase and mask flags,
 * clip geometry, rotation origin) between an Element and an ElementSaveInfo, in both directions.
 * GetCommonElementSaveInfo fills a save info from an element, and SetCommonElementSaveInfo
 * restores an element from one. The clip travels as an invariant-culture path string plus an
 * optional matrix, and a null Transform or ShowRotateOrigin means "leave the element's value
 * alone". Both directions reach the rotation center through AsRotationCenterInfo, which demands a
 * RotationCenterInfo. Get always calls it, while Set only does when an origin and a visibility
 * were saved.
 */
using System.Windows.Media;
using Sytazo.ComponentModel;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Diagnostics.Trace;
using Sytazo.Storage;
using Point = Sytazo.Storage.Standard.Point;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 提供元素的通用存储对象。
    /// </summary>
    public static class CommonElementSaveInfoProvider
    {
        #region Methods

        /// <summary>
        /// 获取元素的通用存储对象。
        /// </summary>
        public static void GetCommonElementSaveInfo(ElementSaveInfo elementSaveInfo, Element element)
        {
            elementSaveInfo.Id = element.Id;
            var bounds = element.Bounds;
            elementSaveInfo.X = bounds.X;
            elementSaveInfo.Y = bounds.Y;
            elementSaveInfo.Width = bounds.Width;
            elementSaveInfo.Height = bounds.Height;
            elementSaveInfo.Rotation = element.Rotation;
            // An identity matrix is stored as null, and Set skips a null Transform, so identity is
            // never written back explicitly.
            elementSaveInfo.Transform = Matrix.Identity.Equals(element.Transform) ? null : element.Transform;
            elementSaveInfo.IsErased = element.IsErased;
            elementSaveInfo.IsErasable = element.IsErasable;
            elementSaveInfo.HasMask = element.HasMask;

            if (element.ClipGeometry != null)
            {
                var pathGeometry = element.ClipGeometry as PathGeometry;
                if (pathGeometry != null)
                {
                    // Invariant culture keeps '.' as the decimal separator, so Geometry.Parse in
                    // Set reads the string the same way under any locale.
                    elementSaveInfo.ClipGeometry = pathGeometry.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                {
                    // Other geometry types are wrapped in a new PathGeometry, so the stored string
                    // is always path markup.
                    var path = new PathGeometry();
                    path.AddGeometry(element.ClipGeometry);
                    elementSaveInfo.ClipGeometry = path.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }

                // Only a MatrixTransform is expected here; when the clip has no Transform, the
                // null-conditional chain yields a null ClipMatrix.
                elementSaveInfo.ClipMatrix = ((MatrixTransform) element.ClipGeometry?.Transform)?.Matrix;
            }

            elementSaveInfo.RotateOrigin = element.LogicalOriginPoint;
            var rotationCenterInfo = element.AsRotationCenterInfo();
            // When the user never set the center, ShowRotateOrigin stays null, which tells Set not
            // to touch the element's visibility.
            if (rotationCenterInfo.IsSetByUser)
            {
                elementSaveInfo.ShowRotateOrigin = rotationCenterInfo.IsVisible;
            }
            else
            {
                elementSaveInfo.ShowRotateOrigin = null;
            }
        }

        /// <summary>
        /// 设置元素存储信息的通用信息。
        /// </summary>
        /// <param name="saveInfo">设置元素存储信息对象。</param>
        /// <param name="element">读取信息的源元素对象。</param>
        public static void SetCommonElementSaveInfo(ElementSaveInfo saveInfo, Element element)
        {
            // A blank id throws in debug builds. Otherwise a new 32-hex-digit GUID ("N" format) is
            // written into the save info itself and a warning is traced, so the caller's object is
            // changed.
            if (string.IsNullOrWhiteSpace(saveInfo.Id))
            {
                if (DebuggingProperties.IsDebug)
                {
                    throw new System.ArgumentNullException(nameof(saveInfo.Id), $"{nameof(ElementSaveInfo)} 的 {nameof(ElementSaveInfo.Id)} 不能为空，仅调试下抛出，请找小王。发布版本将会给随机一个 Id 号");
                }

                saveInfo.Id = System.Guid.NewGuid().ToString("N");
                Tracer.Warning($"[{nameof(CommonElementSaveInfoProvider)}][{nameof(SetCommonElementSaveInfo)}] ElementSaveInfo.Id is empty or null. ElementSaveInfoType={saveInfo.GetType().FullName}",
                    new[] { "Paint", "SaveInfo", "PaintSaveInfo", nameof(CommonElementSaveInfoProvider), nameof(SetCommonElementSaveInfo) });
            }

            ((IIdDefinition)element).SetId(saveInfo.Id);
            element.Bounds = new System.Windows.Rect(saveInfo.X, saveInfo.Y, saveInfo.Width, saveInfo.Height);
            // The saved size is recorded separately from Bounds, using the same Width and Height.
            element.SetSaveInfoSize(new System.Windows.Size(saveInfo.Width, saveInfo.Height));
            element.Rotation = saveInfo.Rotation;

            if (saveInfo.Transform != null)
            {
                element.Transform = saveInfo.Transform;
            }

            element.IsErasable = saveInfo.IsErasable;
            element.IsErased = saveInfo.IsErased;

            element.HasMask = saveInfo.HasMask;

            // Visibility is applied only when an origin was saved and ShowRotateOrigin has a
            // value, mirroring the null Get writes when the center was not set by the user.
            if (saveInfo.RotateOrigin != null)
            {
                element.LogicalOriginPoint = saveInfo.RotateOrigin;
                if (saveInfo.ShowRotateOrigin.HasValue)
                {
                    element.AsRotationCenterInfo().SetVisible(saveInfo.ShowRotateOrigin.Value, true);
                }
            }

            if (!string.IsNullOrEmpty(saveInfo.ClipGeometry))
            {
                var path = new PathGeometry();
                // Parsing yields a StreamGeometry, so it is wrapped in a PathGeometry, whose
                // Transform the next step can assign.
                path.AddGeometry(Geometry.Parse(saveInfo.ClipGeometry));
                element.ClipGeometry = path;

                if (saveInfo.ClipMatrix != null)
                {
                    element.ClipGeometry.Transform = new MatrixTransform(saveInfo.ClipMatrix);
                }
            }

            // Runs after the clip block: a masked element with no saved clip still gets a
            // non-null, empty PathGeometry as its clip.
            if (saveInfo.HasMask && string.IsNullOrEmpty(saveInfo.ClipGeometry))
            {
                element.ClipGeometry = new PathGeometry();
            }
        }

        [NotNull]
        private static RotationCenterInfo AsRotationCenterInfo([NotNull] this Element element)
        {
            // Throws NotSupportedException whenever RotationCenter is any other type or null.
            if (!(element.RotationCenter is RotationCenterInfo rotationCenterInfo))
            {
                throw new System.NotSupportedException($"{nameof(Element)}.{nameof(Element.RotationCenter)} 暂只支持使用 {nameof(RotationCenterInfo)} 类型。");
            }
            return rotationCenterInfo;
        }
        #endregion
    }
}
