/*
 * Defines the abstract base for non-text characters placed inline in the editor, and a routed
 * event args type that carries one of them. Subclasses supply the size, the logical center, a
 * rendered UIElement, style adaptation and a save-info round trip. The base class compares a char
 * with save info by deparsing both through TextContext.StorageParser and comparing the results.
 * Clone forwards to DeepClone, and text export falls back to TextContext.UnkonwnChar.
 */
using System;
using System.Windows;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Storage;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Layout;
using Sytazo.Windows.TextEditorPlus.Render;
using Sytazo.Windows.TextEditorPlus.Storage;
using Sytazo.Windows.TextEditorPlus.Utils;

namespace Sytazo.Windows.TextEditorPlus.Extensions
{
    public abstract class ExtensionalChar : ICharObject, IEquatable<string>, ICloneable, IEquatable<ExtCharSaveInfo>,
        ICharFeature
    {
        /// <summary>
        /// Both flags default to false through the fields below, and they are virtual so a subclass
        /// can compute them instead of storing them.
        /// </summary>
        public virtual bool IsClickSelectionEnable
        {
            get { return _isClickSelectionEnable; }
            set { _isClickSelectionEnable = value; }
        }

        public virtual bool IsNeedRotationUnderVertical
        {
            get { return _isNeedRotationUnderVertical; }
            set { _isNeedRotationUnderVertical = value; }
        }

        public virtual void UpdateRender()
        {
        }

        /// <summary>
        /// Equality is by serialized form: this char's GetSaveInfo() result and other are both
        /// deparsed and the results compared, so equal data matches across different instances. A
        /// null other throws rather than returning false.
        /// </summary>
        public bool Equals([NotNull] ExtCharSaveInfo other)
        {
            if (other == null)
            {
                throw new ArgumentNullException(nameof(other));
            }

            var saveInfo = GetSaveInfo();

            var value = TextContext.StorageParser.Deparse(saveInfo);
            var target = TextContext.StorageParser.Deparse(other);

            return value.Equals(target);
        }

        public abstract Point LogicalCenter { get; set; }

        public abstract Size Size { get; set; }

        public abstract UIElement Render(RunProperty runProperty = null);

        public virtual string ToText()
        {
            // 替换字符
            return TextContext.UnkonwnChar.ToString();
        }

        public abstract void StyleAdapter(PropertyChangedArgs propertyChangedArgs);

        public abstract ExtCharSaveInfo GetSaveInfo();


        /// <summary>
        /// ICloneable.Clone returns the DeepClone result, so each subclass's DeepClone decides how
        /// deep the copy goes.
        /// </summary>
        public object Clone()
        {
            return DeepClone();
        }

        public abstract void SetSaveInfo(ExtCharSaveInfo extCharSaveInfo);

        /// <summary>
        /// The base never matches a string, so comparing against a serialized save-info string only
        /// works if a subclass overrides this.
        /// </summary>
        public virtual bool Equals(string saveInfoString)
        {
            return false;
        }

        public abstract ExtensionalChar DeepClone();

        private bool _isClickSelectionEnable = false;

        private bool _isNeedRotationUnderVertical = false;

        /// <summary>
        /// This is a getter-only auto property with no initializer, so it is false unless a
        /// subclass overrides it.
        /// </summary>
        public virtual bool HitTestEnable { get; }
    }

    /// <summary>
    /// 文本字符路由事件类
    /// </summary>
    public class ExtensionalCharRoutedEventArgs : RoutedEventArgs
    {
        public ExtensionalCharRoutedEventArgs(RoutedEvent routedEvent, ExtensionalChar extensionalChar) : base(
            routedEvent)
        {
            _extensionalChar = extensionalChar;
        }

        public ExtensionalChar ExtensionalChar => _extensionalChar;

        private readonly ExtensionalChar _extensionalChar;
    }
}
