/*
 * Keeps a numeric layer for a scene element and turns changes to it into Panel.ZIndex values.
 * SetObjectData stores a new layer and schedules one pass that numbers every element of the
 * containing Slide by its sorted position. The layer is saved under a key built through
 * DataKeyManager.
 */
using System;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;
using Sytazo.Windows;
using Sytazo.Windows.Storage;
using Sytazo.Windows.VisualTree;

namespace Sytazo.Paint
{
    /// <summary>
    /// 表示元素层级的信息。
    /// </summary>
    [SavableTypeExport("Layer", "ElementLayerExtension")]
    public class ElementLayerExtension : IExtension<IElement>, ISavable
    {
        #region 实现 IExtension

        /// 附加到元素上的时候，获取对元素的引用。
        public void Attached(IElement owner)
        {
            // UpdateZIndexes later needs this element to find the Slide.
            _attachedElement = owner;
        }

        /// 从元素上分离时，解除对元素的引用。
        public void Detached(IElement owner)
        {
        }

        /// 层级信息，用于将元素图层排列起来。
        internal double Layer
        {
            get { return _layer; }
            set { _layer = value; }
        }

        #endregion

        #region 实现 ISavable

        /// 使用占位符标志保存层级，表示本扩展不支持单独保存。
        public SaveInfo GetObjectData()
        {
            var layerSaveInfo = SaveInfoFactory.New(this);
            layerSaveInfo.Key = DataKeyManager.ToExtensionKey(DataKeyManager.ToExcludeKey(LayerSaveKey));
            layerSaveInfo.SetDouble(LayerSaveKey, _layer);
            return layerSaveInfo;
        }

        /// 将元素的层级设为指定的值。
        public void SetObjectData(SaveInfo info)
        {
            double layer = info.GetDouble(LayerSaveKey, 0);
            // An unchanged layer schedules nothing.
            if (_layer != layer)
            {
                _layer = layer;

                // 这里使用截至场景加载完成的方法完成批量更新，有可能导致延时。
                if (!_isToUpdateZIndex)
                {
                    // Loaded priority defers the pass until layout and render work already queued
                    // has run. _isToUpdateZIndex keeps repeated calls on this instance to a single
                    // scheduled pass.
                    Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(UpdateZIndexes));

                    _isToUpdateZIndex = true;
                }
            }
        }

        private void UpdateZIndexes()
        {
            var slide = (Slide)((UIElement)_attachedElement).VisualAncestor<Slide>();
            if (slide != null)
            {
                // Each element's z-index is its position in GetSortedElements. With three
                // elements, the first sorted one gets 0 and is drawn beneath the ones given 1 and
                // 2.
                IElement[] sortedElements = slide.GetSortedElements().ToArray();
                for (int i = 0; i < slide.Elements.Count(); i++)
                {
                    Panel.SetZIndex((UIElement)sortedElements[i], i);
                }
            }
            // The flag is cleared even when no Slide was found, so a later change can schedule
            // another pass.
            _isToUpdateZIndex = false;
        }

        #endregion

        #region Private

        private IElement _attachedElement;

        private const string LayerSaveKey = "Layer";

        double _layer = 0D;

        /// 刚进行<see cref="SetObjectData"/>操作时，集合中的<see cref="IElement"/>是空的，导致无法更新z-index。
        /// 此标识符用于显示设置<see cref="Panel.ZIndexProperty"/>的刷新。
        bool _isToUpdateZIndex = false;

        #endregion
    }
}
