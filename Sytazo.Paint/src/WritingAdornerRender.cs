/*
 * Tracks in-progress DynamicInk strokes, one per device id string, and shows each one on the
 * current slide's adorner layer. Integer overloads convert ids to strings, so device 3 and "3"
 * share one entry. Strokes are added together with their first stylus point and removed either one
 * by one or in bulk. Removal can leave the visual in place, or drop the dictionary entry and the
 * visual together. InterruptRender removes every stroke when a slide is set.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Input;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Inks;

namespace Sytazo.Paint
{
    public class WritingAdornerRender : IAdornerRender
    {
        //当前页
        Slide _currentSlide;
        readonly Dictionary<string, DynamicInk> _dynamicInkDic = new Dictionary<string, DynamicInk>();

        #region IWriteAdorner
        public Slide CurrentSlide { get => _currentSlide; set => _currentSlide = value; }

        /// <summary>
        /// Null when the slide has no adorner layer. Inks are then only tracked in the dictionary.
        /// </summary>
        AdornerLayer DynamicInkLayer
        {
            get => AdornerLayer.GetAdornerLayer(CurrentSlide);
        }

        public void AddDynamicInk(DynamicInk newInk, int devideId, StylusPoint stylusPoint, string inkGuid = "")
        {
            this.AddDynamicInk(newInk, devideId.ToString(), stylusPoint, inkGuid);
        }

        /// <summary>
        /// The device id is stored on the ink before Dictionary.Add, which throws for a device id
        /// already in use. The first point is appended after the ink joins the layer.
        /// </summary>
        public void AddDynamicInk(DynamicInk newInk, string devideId, StylusPoint stylusPoint, string inkGuid = "")
        {
            newInk.DeviceId = devideId;
            _dynamicInkDic.Add(devideId, newInk);
            this.DynamicInkLayer?.Add(newInk);
            newInk.AppendInkPoint(stylusPoint);
        }

        public void DeleteDynamicInk(int deviceId, bool deleteVisual = true)
        {
            DeleteDynamicInk(deviceId.ToString(), deleteVisual);
        }

        /// <summary>
        /// With deleteVisual set, the indexer throws for an unknown id. With it cleared, Remove on
        /// a missing id simply returns false.
        /// </summary>
        public void DeleteDynamicInk(string deviceId, bool deleteVisual = true)
        {
            if (deleteVisual) {
                this.DynamicInkLayer?.Remove(_dynamicInkDic[deviceId]);
            }
            _dynamicInkDic.Remove(deviceId);
        }

        public void DeleteDynamicInk(DynamicInk dynamicInk)
        {
            DeleteDynamicInk(dynamicInk.DeviceId, true);
        }

        public void DeleteAllDynamicInks()
        {
            // The keys are copied with ToArray so that entries can be removed inside the loop.
            foreach (var deviceId in _dynamicInkDic.Keys.ToArray()) {
                DeleteDynamicInk(deviceId);
            }
        }

        public void DeleteAllLocalDynamicInks()
        {
            // Only inks with IsLocalInk set are removed. The snapshot again allows removal while
            // looping.
            foreach (var item in _dynamicInkDic.Where(k => k.Value.IsLocalInk).ToArray()) {
                DeleteDynamicInk(item.Key);
            }

        }

        public DynamicInk[] GetAllDynamicInks()
        {
            return _dynamicInkDic.Values.ToArray();
        }

        public DynamicInk[] GetAllLocalDynamicInks()
        {
            return _dynamicInkDic.Values.Where(d => d.IsLocalInk).ToArray();
        }

        public DynamicInk GetDynamicInk(int id)
        {
            return GetDynamicInk(id.ToString());
        }

        public DynamicInk GetDynamicInk(string id)
        {
            if (_dynamicInkDic.TryGetValue(id, out var ink)) {
                return ink;
            }
            return null;
        }

        public void InterruptRender()
        {
            // Nothing is removed when no slide is set.
            if (CurrentSlide != null) {
                if (_dynamicInkDic.Any())
                    DeleteAllDynamicInks();
            }
        }

        #endregion
    }
}
