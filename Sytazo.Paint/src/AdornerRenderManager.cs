/*
 * Keeps one shared adorner render per render type and uses it to clear in-progress ink.
 * GetAdornerRender creates a render the first time its type is asked for, and every later call
 * returns that same object. ClearAdorner interrupts every render created so far. The two
 * clear-by-id methods go through the cached WritingAdornerRender, so calling either one creates
 * that render if it does not exist yet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint
{
    public static class AdornerRenderManager
    {
        /// <summary>
        /// Maps a render type to its single instance. Entries are only ever added, never removed.
        /// </summary>
        static Dictionary<Type, IAdornerRender> _adornerDic;

        static AdornerRenderManager()
        {
            _adornerDic = new Dictionary<Type, IAdornerRender>();
        }

        public static IAdornerRender GetAdornerRender(Type renderType)
        {
            // On a miss the instance is built with TypeExtension.Create and stored, so a second
            // call with the same type returns the same object.
            if (_adornerDic.ContainsKey(renderType))
                return _adornerDic[renderType];
            else {
                IAdornerRender render = TypeExtension.Create<IAdornerRender>(renderType);
                _adornerDic.Add(renderType, render);
                return render;
            }
        }

        public static void ClearAdorner()
        {
            // Only renders already created through GetAdornerRender are interrupted.
            foreach (var render in _adornerDic.Values) {
                render.InterruptRender();
            }
        }

        public static void ClearWrittingAdornerByClientId(string clientID)
        {
            if (GetAdornerRender(typeof(WritingAdornerRender)) is WritingAdornerRender writingAdornerRender) {
                // GetAllDynamicInks returns a new array, so deleting matching inks inside the loop
                // does not change the collection being enumerated.
                var inks = writingAdornerRender.GetAllDynamicInks().Where(x => x.ClientID == clientID);
                foreach (var ink in inks) {
                    writingAdornerRender.DeleteDynamicInk(ink);
                }
            }
        }

        public static void ClearWrittingAdornerByDeviceId(string deviceId)
        {
            // The null check matters because DeleteDynamicInk(string) reads the dictionary by
            // indexer, which throws for an unknown device id.
            if (GetAdornerRender(typeof(WritingAdornerRender)) is WritingAdornerRender writingAdornerRender && writingAdornerRender.GetDynamicInk(deviceId) != null) {
                writingAdornerRender.DeleteDynamicInk(deviceId);
            }
        }


    }


}
