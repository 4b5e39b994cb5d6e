/*
 * Tracks in-progress ink strokes, one per input device id, and shows them in the adorner layer of
 * CurrentSlide. Strokes are added with their first point and removed by device id, by ink, for
 * local inks only, or all at once. InterruptRender clears everything when a slide is set. Integer
 * device ids are turned into strings, so 3 and "3" address the same stroke.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Input;
using Sytazo.Paint.Inks;

namespace Sytazo.Paint
{
    /// <summary>
    ///     笔迹绘制渲染
    /// </summary>
    public class WritingAdornerRender : IAdornerRender
    {
        //所有动态笔迹
        private readonly Dictionary<string, DynamicInk> _dynamicInks = new Dictionary<string, DynamicInk>();
        public Slide CurrentSlide { get; set; }

        /// <summary>
        /// The layer is looked up from CurrentSlide on every access. When no layer is found, inks
        /// are still tracked but nothing is drawn or removed visually.
        /// </summary>
        private AdornerLayer DynamicInkLayer => AdornerLayer.GetAdornerLayer(CurrentSlide);
        /// <summary>
        ///     向渲染管理中添加动画绘制笔迹
        /// </summary>
        /// <param name="newInk"> 渲染笔迹</param>
        /// <param name="devideId">触屏设备Id</param>
        /// <param name="stylusPoint">第一个点</param>
        public void AddDynamicInk(DynamicInk newInk, int devideId, StylusPoint stylusPoint, string inkGuid = "")
        {
            this.AddDynamicInk(newInk, devideId.ToString(), stylusPoint, inkGuid);
        }

        /// <summary>
        /// 新增需要绘制的笔迹
        /// </summary>
        /// <param name="newInk"></param>
        /// <param name="devideId"></param>
        /// <param name="stylusPoint"></param>
        /// <param name="inkGuid"></param>
        public void AddDynamicInk(DynamicInk newInk, string devideId, StylusPoint stylusPoint, string inkGuid = "")
        {
            // DeviceId is stored on the ink so DeleteDynamicInk(DynamicInk) can find its key
            // later.
            newInk.DeviceId = devideId;
            // Dictionary.Add throws if this device already has a stroke, so the previous stroke
            // must be deleted first.
            _dynamicInks.Add(devideId, newInk);
            DynamicInkLayer?.Add(newInk);
            // The first point is appended after the ink is in the layer.
            newInk.AppendInkPoint(stylusPoint);
        }

        /// <summary>
        /// 移除指定deviceID的笔迹
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="deleteVisual"></param>
        public void DeleteDynamicInk(int deviceId, bool deleteVisual = true)
        {
            this.DeleteDynamicInk(deviceId.ToString(), deleteVisual);
        }

        /// <summary>
        /// 移除指定deviceID的笔迹
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="deleteVisual"></param>
        public void DeleteDynamicInk(string deviceId, bool deleteVisual = true)
        {
            //删除相应绘制
            if (deleteVisual)
            {
                // The indexer throws KeyNotFoundException for an unknown device id. With
                // deleteVisual false, the stroke leaves the table but stays on screen.
                DynamicInkLayer?.Remove(_dynamicInks[deviceId]);
            }
            _dynamicInks.Remove(deviceId);
        }

        /// <summary>
        /// 移除指定笔迹
        /// </summary>
        public void DeleteDynamicInk(DynamicInk dynamicInk)
        {
            this.DeleteDynamicInk(dynamicInk.DeviceId, true);
        }

        public void DeleteAllDynamicInks()
        {
            // Keys are copied to an array first because removing from a dictionary while
            // enumerating it throws.
            foreach (var deviceId in _dynamicInks.Keys.ToArray())
            {
                DeleteDynamicInk(deviceId);
            }
        }
        /// <summary>
        ///     删除当前客户端笔迹
        /// </summary>
        public void DeleteAllLocalDynamicInks()
        {
            // The same snapshot is taken here, and only inks marked IsLocalInk are removed.
            foreach (var pair in _dynamicInks.Where(k => k.Value.IsLocalInk).ToArray())
            {
                this.DeleteDynamicInk(pair.Key);
            }
        }
        /// <summary>
        /// 获取所有笔迹
        /// </summary>
        /// <returns></returns>
        public DynamicInk[] GetAllDynamicInks()
        {
            // Returns a copy, so callers may delete strokes while iterating over it.
            return _dynamicInks.Values.ToArray();
        }
        /// <summary>
        ///     获取所有客户端笔迹
        /// </summary>
        /// <returns>所有客户端笔迹</returns>
        public DynamicInk[] GetAllLocalDynamicInks()
        {
            return _dynamicInks.Values.Where(d => d.IsLocalInk).ToArray();
        }

        public DynamicInk GetDynamicInk(int id)
        {
            return this.GetDynamicInk(id.ToString());
        }
        /// <summary>
        ///返回指定动态笔迹
        /// </summary>
        /// <param name="id"></param>
        /// <returns>动态笔迹</returns>
        public DynamicInk GetDynamicInk(string id)
        {
            DynamicInk dynamicInk;
            if (_dynamicInks.TryGetValue(id, out dynamicInk))
            {
                return dynamicInk;
            }

            return null;
        }

        /// <summary>
        /// 中断绘制
        /// </summary>
        public void InterruptRender()
        {
            if (CurrentSlide != null)
            {
                if (_dynamicInks.Any())
                {
                    DeleteAllDynamicInks();
                }
            }
        }
    }
}
