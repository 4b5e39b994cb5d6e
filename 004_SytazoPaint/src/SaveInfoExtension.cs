/*
 * Converts between elements and their save infos in both directions. ToElement builds a new
 * element through SaveInfoProvider, restores its id and shared fields, attaches the save info and
 * creates its extensions. GetElementSaveInfo fetches the save info the provider holds for an
 * element, overwrites its fields with the element's current state, and lets each savable extension
 * add its own data. SetElementSaveInfo reapplies a save info to an existing element and reattaches
 * its extensions. SetSaveInfoInner is shared by both load paths, so shared fields are read back
 * the same way.
 */
using System;
using Sytazo.Diagnostics.Annotations;
using Sytazo.IO;
using Sytazo.Paint.Elements;
using Sytazo.Paint.Elements.Extension;
using Sytazo.Paint.Framework;
using Sytazo.Storage;
using Sytazo.Storage.Standard;
using Matrix = Sytazo.Storage.Standard.Matrix;
using Point = Sytazo.Storage.Standard.Point;
using Sytazo.Linq;
using Sytazo.Paint.Framework.GlobalEffects;

namespace Sytazo.Paint
{
    public static class SaveInfoExtension
    {
        #region Create Element

        [CanBeNull]
        public static Element ToElement(this ElementSaveInfo saveInfo)
        {
            if (saveInfo == null)
            {
                return null;
            }

            // Returns null when the provider cannot create an element for this save info.
            if (!SaveInfoProvider.TryCreate<Element, ElementSaveInfo>(saveInfo, out var element))
            {
                return null;
            }

            try
            {
                element.SetId(saveInfo.Id);

                SetSaveInfoInner(saveInfo, element);

                SaveInfoProvider.SetSaveInfo(element, saveInfo);
                SaveInfoProvider.CreateExtensions(saveInfo, element.Extensions);

            }
            catch (FatalSaveInfoException)
            {
                // Fatal save errors reach the caller. Any other failure during setup is logged and
                // yields a null element, after breaking into an attached debugger.
                throw;
            }
            catch (Exception exception)
            {

                if (System.Diagnostics.Debugger.IsAttached)
                {
                    System.Diagnostics.Debugger.Break();
                }
                Log.Error(exception);
                return null;
            }

            return element;
        }

        private static void SetSaveInfoInner(ElementSaveInfo saveInfo, Element element)
        {
            // Bounds are rebuilt from X, Y, Width and Height. The Rect constructor throws on a
            // negative width or height, which the catch in ToElement turns into null.
            element.Bounds = new System.Windows.Rect(saveInfo.X, saveInfo.Y, saveInfo.Width, saveInfo.Height);
            element.Rotation = saveInfo.Rotation;
            // Transform and rotate origin are assigned only when saved, so a null keeps the
            // element's current value.
            if (saveInfo.Transform != null)
            {
                element.Transform = saveInfo.Transform;
            }
            element.Level = saveInfo.Level;
            element.IsErasable = saveInfo.IsErasable;
            element.IsErased = saveInfo.IsErased;
            element.HasMask = saveInfo.HasMask;

            if (saveInfo.RotateOrigin != null)
            {
                element.LogicalOriginPoint = saveInfo.RotateOrigin;
            }

            // The clip is parsed from path markup into a new PathGeometry. The clip matrix is
            // applied only when a clip string exists.
            if (!string.IsNullOrEmpty(saveInfo.ClipGeometry))
            {
                var geo = new System.Windows.Media.PathGeometry();
                geo.AddGeometry(System.Windows.Media.Geometry.Parse(saveInfo.ClipGeometry));
                element.ClipGeometry = geo;
                if (saveInfo.ClipMatrix != null)
                {
                    element.ClipGeometry.Transform = new System.Windows.Media.MatrixTransform(saveInfo.ClipMatrix);
                }
            }
            // A masked element with no saved clip still gets an empty PathGeometry, so HasMask is
            // never left with a null clip here.
            if (saveInfo.HasMask && string.IsNullOrEmpty(saveInfo.ClipGeometry))
            {
                element.ClipGeometry = new System.Windows.Media.PathGeometry();
            }
        }




        #endregion
        #region SaveElement

        [CanBeNull]
        public static ElementSaveInfo GetElementSaveInfo(this Element element)
        {
            // Returns null when the provider has no save info for the element, or when the one it
            // reports is null.
            if (!SaveInfoProvider.TryGetSaveInfo(element, out ElementSaveInfo elementSaveInfo))
            {
                return null;
            }
            if (elementSaveInfo == null)
            {
                return null;
            }

            elementSaveInfo.Id = element.Id;
            var bound = element.Bounds;
            elementSaveInfo.X = bound.X;
            elementSaveInfo.Y = bound.Y;
            elementSaveInfo.Width = bound.Width;
            elementSaveInfo.Height = bound.Height;
            elementSaveInfo.Rotation = element.Rotation;
            elementSaveInfo.Transform = element.Transform;
            elementSaveInfo.Level = element.Level;
            elementSaveInfo.IsErased = element.IsErased;
            elementSaveInfo.IsErasable = element.IsErasable;
            elementSaveInfo.HasMask = element.HasMask;
            // The clip is written with the invariant culture, so its decimal separators parse back
            // through Geometry.Parse on any locale.
            elementSaveInfo.ClipGeometry = element.ClipGeometry?.ToString(System.Globalization.CultureInfo.InvariantCulture);
            elementSaveInfo.ClipMatrix = ((System.Windows.Media.MatrixTransform)element.ClipGeometry?.Transform)?.Matrix;
            elementSaveInfo.RotateOrigin = element.LogicalOriginPoint;
            // Each extension that can save element data receives the save info by ref, so it may
            // fill in fields or replace the instance that is returned.
            element.Extensions.ForEach(extension =>
            {
                (extension as IExtensionSavable<ElementSaveInfo>)?.GetSaveInfo(ref elementSaveInfo);
            });

            return elementSaveInfo;
        }
        public static void SetElementSaveInfo(this Element element, ElementSaveInfo saveInfo)
        {
            // A null save info leaves the element unchanged.
            if (saveInfo == null)
            {
                return;
            }
            // Unlike ToElement, this keeps the element's id. Extensions are set on the existing
            // collection rather than created, and each one is then attached to the element.
            SetSaveInfoInner(saveInfo, element);

            SaveInfoProvider.SetSaveInfo(element, saveInfo);

            SaveInfoProvider.SetExtensions(saveInfo, element.Extensions);
            foreach (var extension in element.Extensions)
            {
                extension.Attached(element);
            }
        }
        #endregion
    }
}
