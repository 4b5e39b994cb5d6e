/*
 * Converts elements to save info and back, and looks up save-info extensions by type. ToElement
 * asks the registered ISaveInfoProvider to create an element, then applies the save info through
 * the set filters, the common properties, the element's own provider and its extensions.
 * GetElementSaveInfo runs the reverse path, and SetElementSaveInfo reapplies save info to an
 * existing element. Elements implementing IDynamicSavableElement bypass all of this and handle
 * their save info themselves.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Sytazo.ComponentModel;
using Sytazo.Diagnostics.Annotations;
using Sytazo.IO;
using Sytazo.Linq;
using Sytazo.Storage;
using Sytazo.Diagnostics.Trace;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// SaveInfo 扩展方法。
    /// </summary>
    public static class SaveInfoExtension
    {
        /// <summary>
        /// 将 保存信息 转换为对应 元素对象。
        /// </summary>
        /// <returns>保存信息对应的元素。</returns>
        [CanBeNull]
        public static Element ToElement(this ElementSaveInfo saveInfo)
        {            
            // A null save info yields a null element rather than an error.
            if (saveInfo == null)
            {
                return null;
            }

            Element element;
            var saveInfoProvider = InterfaceCreator.GetInterfaceInstance<ISaveInfoProvider>();
            if (!saveInfoProvider.TryCreate(saveInfo, out element))
            {
                // The exception is thrown and caught at once so that debug runs stop with it,
                // while other runs only log a warning and return null.
                try
                {
                    throw new ArgumentException(string.Format("无法从 {0} 创建对应的元素", saveInfo.GetType()));
                }
                catch (Exception ex)
                {
                    if (DebuggingProperties.IsDebug)
                    {
                        throw;
                    }
                    Tracer.Warning(string.Format("SaveInfoExtension:{0}", ex), new[] { "Paint", "SaveInfoExtension" });
                }
                return null;
            }

            try
            {                
                if (element is IDynamicSavableElement dynamicSavableElement)
                {
                    dynamicSavableElement.SetSaveInfo(saveInfo);
                    return element;
                }

                // When the provider can build extensions from the save info, they are added
                // without being attached. Then the filters of those new extensions run, the
                // element and each extension receive the save info, and attaching comes last, so
                // Attached sees a fully set element.
                if (saveInfoProvider is ICreateExtensionsSaveInfoProvider createExtensionsSaveInfoProvider)
                {
                    var createdExtensions = createExtensionsSaveInfoProvider.CreateExtensions<Element>(saveInfo);
                    foreach (var extension in createdExtensions)
                    {
                        element.Extensions.AddWithoutAttached(extension);
                    }

                    saveInfo = ElementSaveInfoFilterHandler.OnBeforeSetElementSaveInfo(element, createdExtensions, saveInfo);
                    SetElementSaveInfoWithoutExtension(element, saveInfo);
                    foreach (var extension in createdExtensions)
                    {
                        saveInfoProvider.SetSaveInfo(extension, saveInfo);
                    }
                    foreach (var extension in createdExtensions)
                    {
                        extension.Attached(element);
                    }
                }
                else
                {
                    // Otherwise the filters of the element's current extensions run, and the
                    // provider creates extensions into element.Extensions only after the element
                    // itself is set.
                    saveInfo = ElementSaveInfoFilterHandler.OnBeforeSetElementSaveInfo(element, element.Extensions, saveInfo);
                    SetElementSaveInfoWithoutExtension(element, saveInfo);
                    InterfaceCreator.GetInterfaceInstance<ISaveInfoProvider>().CreateExtensions(saveInfo, element.Extensions);
                }
            }
            catch (FatalSaveInfoException)
            {
                // Fatal errors propagate. Any other failure is logged with the element id, added
                // to the current exception package, and turned into a null result.
                throw;
            }
            catch (Exception ex)
            {
                if (DebuggingProperties.IsDebug && Debugger.IsAttached)
                {
                    Debugger.Break();
                }
                // 记录异常信息
                var elementID = saveInfo.Id;
                Log.Error("Error when ToElement. ElementId=" + elementID, ex);
                SaveInfoExceptionPackage.CurrentExceptionPackage.Add(ex);
                
                return null;
            }
            
            // After-set filters run only when setting succeeded. They never run after a caught
            // exception or for dynamic elements.
            ElementSaveInfoFilterHandler.OnAfterSetElementSaveInfo(element, saveInfo);

            return element;
        }

        /// <summary>
        /// Applies the common properties first. Element-specific ones follow through the element's
        /// own provider when it implements IElementSaveInfo, and through the global provider
        /// otherwise.
        /// </summary>
        private static void SetElementSaveInfoWithoutExtension(Element element, ElementSaveInfo saveInfo)
        {
            SetSaveInfoInner(saveInfo, element);

            if (element is IElementSaveInfo elementSaveInfo)
            {
                elementSaveInfo.ElementSaveInfoProvider.SetSaveInfo(saveInfo);
            }
            else
            {
                InterfaceCreator.GetInterfaceInstance<ISaveInfoProvider>().SetSaveInfo(element, saveInfo);
            }
        }

        private static void SetSaveInfoInner(ElementSaveInfo saveInfo, Element element)
        {
            CommonElementSaveInfoProvider.SetCommonElementSaveInfo(saveInfo, element);
        }

        /// <summary>
        /// 获取元素的保存信息。
        /// </summary>
        /// <returns>当前元素的保存信息。</returns>
        /// <exception cref="SaveInfoException">获取元素保存信息时发生错误。</exception>
        [CanBeNull]
        public static ElementSaveInfo GetElementSaveInfo(this Element element)
        {
            // Order of steps: before-get filters, element data, common properties, each
            // extension's contribution in list order, and then the after-get filters.
            ElementSaveInfo saveInfo = null;

            if (element is IDynamicSavableElement dynamicSavableElement)
            {
                return dynamicSavableElement.GetSaveInfo();
            }

            ElementSaveInfoFilterHandler.OnBeforeGetElementSaveInfo(element);

            if (element is IElementSaveInfo elementSaveInfo)
            {
                saveInfo = elementSaveInfo.ElementSaveInfoProvider.GetSaveInfo();
            }
            else if (!InterfaceCreator.GetInterfaceInstance<ISaveInfoProvider>().TryGetSaveInfo(element, out saveInfo) || saveInfo == null)
            {
                // Returns null when the global provider cannot produce save info for the element.
                // The before-get filters have already run at that point, but the after-get ones
                // never do.
                return null;
            }

            // 设置通用属性
            try
            {
                CommonElementSaveInfoProvider.GetCommonElementSaveInfo(saveInfo, element);
            }
            catch (Exception ex)
            {
                // Failures in the common properties are wrapped with the element's type rather
                // than an extension's type.
                throw new SaveInfoException(string.Format("设置元素[{0}]通用属性时出错", element), ex, element.GetType());
            }

            element.Extensions.ForEach(extension =>
            {                
                var extensionSavable = extension as IExtensionSavable<ElementSaveInfo>;
                try
                {
                    // Extensions without IExtensionSavable<ElementSaveInfo> are skipped by the
                    // null-conditional call. Savable ones get the save info by ref and may replace
                    // it for the ones after them.
                    extensionSavable?.GetSaveInfo(ref saveInfo);
                }
                catch (Exception ex)
                {                    
                    throw new SaveInfoException(string.Format("获取元素[{0}]的扩展[{1}]的SaveInfo时出错", element, extension), ex, extension.GetType());
                }
            });

            saveInfo = ElementSaveInfoFilterHandler.OnAfterGetElementSaveInfo(element, saveInfo);

            return saveInfo;
        }

        /// <summary>
        /// 根据保存信息重新设置元素的属性。
        /// </summary>
        /// <param name="element">元素。</param>
        /// <param name="saveInfo">保存信息。</param>
        public static void SetElementSaveInfo(this Element element, ElementSaveInfo saveInfo)
        {
            // A null save info leaves the element untouched, and no filters run.
            if (saveInfo == null)
            {
                return;
            }

            if (element is IDynamicSavableElement dynamicSavableElement)
            {
                dynamicSavableElement.SetSaveInfo(saveInfo);
                return;
            }

            // Unlike ToElement, this path runs filters from all current extensions and calls
            // SetExtensions on the existing list. It then calls Attached on every extension in
            // element.Extensions, including those that were there before.
            saveInfo = ElementSaveInfoFilterHandler.OnBeforeSetElementSaveInfo(element, element.Extensions, saveInfo);
            SetSaveInfoInner(saveInfo, element);

            if (element is IElementSaveInfo elementSaveInfo)
            {
                elementSaveInfo.ElementSaveInfoProvider.SetSaveInfo(saveInfo);
            }
            else
            {
                InterfaceCreator.GetInterfaceInstance<ISaveInfoProvider>().SetSaveInfo(element, saveInfo);
            }

            InterfaceCreator.GetInterfaceInstance<ISaveInfoProvider>().SetExtensions(saveInfo, element.Extensions);

            foreach (var extension in element.Extensions)
            {
                extension.Attached(element);
            }

            ElementSaveInfoFilterHandler.OnAfterSetElementSaveInfo(element, saveInfo);
        }

        /// <summary>
        /// 根据扩展属性类型在扩展属性列表中检索扩展属性为该类型的保存信息对象。
        /// </summary>
        /// <typeparam name="T">扩展属性类型。</typeparam>
        /// <returns>符合扩展属性类型的保存信息对象。如果没有符合扩展属性类型的保存信息，则返回 null。</returns>
        public static T GetExtension<T>(this SaveInfo saveInfo) where T : SaveInfo
        {
            // Returns the first extension in list order that is a T or derives from it, or null
            // when none match.
            return saveInfo.Extensions.OfType<T>().FirstOrDefault();
        }
    }
}
