/*
 * Keeps one shared IAdornerRender per render type, created on first request and cached in a static
 * dictionary. It also offers bulk clearing: InterruptRender on every cached render, or removal of
 * dynamic inks from the shared WritingAdornerRender by client id or by device id.
 */
using System;
using System.Collections.Generic;
using Sytazo.Paint.Inks;
using System.Linq;
namespace Sytazo.Paint
{
    /// <summary>
    ///     绘制渲染管理
    /// </summary>
    public static class AdornerRenderManager
    {
        /// <summary>
        ///     渲染器集合
        /// </summary>
        private static Dictionary<Type, IAdornerRender> _adornerRenderDic;
        static AdornerRenderManager()
        {
            _adornerRenderDic = new Dictionary<Type, IAdornerRender>();
        }

        /// <summary>
        ///     获取制定类型绘制器
        /// </summary>
        /// <param name="renderType">绘制器类型</param>
        /// <returns></returns>
        public static IAdornerRender GetAdornerRender(Type renderType)
        {
            if (_adornerRenderDic.ContainsKey(renderType))
            {
                return _adornerRenderDic[renderType];
            }
            // When the type is not cached yet, an instance is built from the type through Create
            // and stored, so later calls with the same type get this same object.
            IAdornerRender render = renderType.Create<IAdornerRender>();
            _adornerRenderDic.Add(renderType,render);
            return render;
        }

        /// <summary>
        /// 清除绘制器
        /// </summary>
        public static void ClearAdorner()
        {
            // Only renders already requested through GetAdornerRender are reached.
            foreach (var adorner in _adornerRenderDic.Values)
            {
                adorner.InterruptRender();
            }
        }
        /// <summary>
        /// 清除指定客户端Id的笔迹
        /// </summary>
        /// <param name="clientID"></param>
        public static void ClearWrittingAdornerByClientId(string clientID)
        {
            WritingAdornerRender writingAdornerRender = GetAdornerRender(typeof(WritingAdornerRender)) as WritingAdornerRender;
            // GetAllDynamicInks returns an array copy, so deleting inside the loop below does not
            // disturb the enumeration.
            var needDeleteNodes = writingAdornerRender?.GetAllDynamicInks().Where(x => x.ClientID == clientID);
            if (needDeleteNodes != null)
            {
                foreach (var writingAdornerRenderNode in needDeleteNodes)
                {
                    writingAdornerRender.DeleteDynamicInk(writingAdornerRenderNode);
                }
            }
        }
        /// <summary>
        /// 清除指定deviceId的笔迹绘制
        /// </summary>
        /// <param name="deviceId"></param>
        public static void ClearWrittingAdornerByDeviceId(string deviceId)
        {
            WritingAdornerRender writingAdornerRender = GetAdornerRender(typeof(WritingAdornerRender)) as WritingAdornerRender;
            // The ink is checked first because deleting by device id indexes the ink table
            // directly and needs the entry to exist.
            if (writingAdornerRender?.GetDynamicInk(deviceId) != null)
            {
                writingAdornerRender.DeleteDynamicInk(deviceId);
            }
        }
    }
}
