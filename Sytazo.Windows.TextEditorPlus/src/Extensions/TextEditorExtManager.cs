/*
 * Acts as a static registry that maps save-info types to extensional char types and factories. The
 * static constructor registers ImageCharSaveInfo to ImageChar before any member runs.
 * CreateExtChar looks up the exact runtime type of a save info, creates the char with the
 * registered factory, and hands it the save info. StyleAdapter wraps a char's own adapter and
 * swaps its width and height for non-horizontal layouts when the size changes.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Sytazo.Storage;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Extensions.SupportedExtChars;
using Sytazo.Windows.TextEditorPlus.Storage;
using Sytazo.Windows.TextEditorPlus.Utils;

namespace Sytazo.Windows.TextEditorPlus.Extensions
{
    /// <summary>
    /// 扩展字符管理器，用于统一管理框架内的扩展字符
    /// </summary>
    public static class TextEditorExtManager
    {
        static TextEditorExtManager()
        {
            AddExtensionalMapping(typeof(ImageCharSaveInfo), typeof(ImageChar),
                () => new ImageChar()
            );
        }

        /// <summary>
        /// 加载程序集的存储映射信息
        /// </summary>
        /// <param name="assembly">程序集</param>
        public static void LoadSaveInfoAssembly(Assembly assembly)
        {
            TextContext.SaveInfoManager.Load(new[] { assembly });
        }

        /// <summary>
        /// 自行添加一个扩展的映射
        /// </summary>
        /// <param name="saveInfoType">映射的SaveInfoType</param>
        /// <param name="extCharType">映射的ExtCharType</param>
        public static void AddExtMapping(Type saveInfoType, Type extCharType)
        {
            // The first registration wins: a duplicate saveInfoType is ignored, not replaced.
            // Activator.CreateInstance needs a public parameterless constructor and runs on each
            // CreateExtChar call.
            if (!_mappingDic.ContainsKey(saveInfoType))
            {
                _mappingDic.Add(saveInfoType, (extCharType, () => (ExtensionalChar) Activator.CreateInstance(extCharType)));
            }
        }

        public static void AddExtensionalMapping(Type saveInfoType, Type extCharType, Func<ExtensionalChar> creator)
        {
            // Like AddExtMapping, this ignores a save-info type that is already mapped, including
            // ImageCharSaveInfo from the static constructor.
            if (!_mappingDic.ContainsKey(saveInfoType))
            {
                _mappingDic.Add(saveInfoType, (extCharType, creator));
            }
        }


        /// <summary>
        /// 根据存储信息，创建扩展的对象
        /// </summary>
        /// <param name="saveInfo">存储的对象</param>
        /// <returns>存储的对象所对应的扩展字符</returns>
        /// <exception cref="InvalidOperationException"></exception>
        internal static ExtensionalChar CreateExtChar(SaveInfo saveInfo)
        {
            // The lookup uses GetType(), so a subclass of a registered save-info type is not found
            // unless it is registered itself.
            if (!_mappingDic.ContainsKey(saveInfo.GetType()))
            {
                throw new InvalidOperationException("Call AddExtensionalMapping Method Before Please");
            }

            var extensionalChar = _mappingDic[saveInfo.GetType()].Creator();
            // This cast throws if the registered save info does not derive from ExtCharSaveInfo.
            extensionalChar.SetSaveInfo((ExtCharSaveInfo) saveInfo);

            return extensionalChar;
        }

        public static System.Windows.Size GetTextCharSize(this RunProperty runProperty) =>
            TextHelperInner.BuildDefaultCharSize(runProperty);

        internal static void StyleAdapter(ExtensionalChar extensionalChar, PropertyChangedArgs args,
            ArrangingType arrangingType)
        {
            // The size is captured before the char's own adapter runs, so a change made by that
            // adapter can be detected.
            var oldSize = extensionalChar.Size;

            // 用户的自定义 自适应 会导致尺寸变化
            extensionalChar.StyleAdapter(args);
            // Image chars return before the swap, so they keep their width and height in every
            // arranging type.
            if (extensionalChar is ImageChar)
            {
                // 图片字符不进行旋转
                return;
            }

            var newSize = extensionalChar.Size;
            // 避免图片这这些扩展字符变形
            if (arrangingType != ArrangingType.Horizontal && !oldSize.Equals(newSize))
            {
                extensionalChar.Size = new System.Windows.Size(extensionalChar.Size.Height,
                    extensionalChar.Size.Width);
            }
        }

        // 存储一个map信息，用于还原存储对象对应的扩展类型
        private static readonly Dictionary<Type, (Type ExtType, Func<ExtensionalChar> Creator)> _mappingDic =
            new Dictionary<Type, (Type ExtType, Func<ExtensionalChar> Creator)>();
    }
}
