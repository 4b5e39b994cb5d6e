/*
 * Declares the setter and trigger types used for adaptive layout; the trigger keeps its Target
 * binding's AdaptiveConverter pointed at its current Adaptive value, so either property may be
 * assigned first.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace Sytazo.Windows
{
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Unicode)]
    public class AdaptiveSetter : Setter
    {
        internal DependencyObject? Target { get; set; }

        internal Func<object>? InternalValue { get; set; }
        
        /// <summary>
        /// Gets or sets the name of the control to which this setter is applied.
        /// </summary>
        [System.ComponentModel.DefaultValue(null)]
        public new string TargetName
        {
            get => base.TargetName;
            set => base.TargetName = value;
        }

        /// <summary>
        /// 获取该设置值
        /// </summary>
        public object GetValue()
        {
            // The delegate wins when present and non-null; if it is absent or returns null, the
            // setter's static Value is used.
            return InternalValue?.Invoke() ?? Value;
        }
    }

    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Unicode)]
    public class AdaptiveTrigger : DataTrigger
    {
        private AdaptiveUI _adaptive;
        
        /// <summary>
        /// 自适应 UI，可以设置一个触发器监听较为不举例的控件，并判断设置该控件其他属性值，这样可以使得界面自适应，而不会有复杂的代码
        /// </summary>
        public AdaptiveUI Adaptive
        {
            get => _adaptive;
            set
            {
                // Target's converter captured Adaptive when Target was assigned, so it is updated
                // here to stay in step.
                if (Target?.Converter is AdaptiveConverter converter)
                {
                    converter.Adaptive = value;
                }

                _adaptive = value;
            }
        }
        
        
        /// <summary>
        /// 要判断的目标，获取这里的获取的 Source 的宽高大小需要根据该条件
        /// </summary>
        [System.Windows.Markup.DependsOn("Adaptive")]
        public System.Windows.Data.Binding Target
        {
            get => (System.Windows.Data.Binding) Binding;
            set
            {
                // Overwrites the caller's binding converter; a null binding throws
                // NullReferenceException here.
                value.Converter = new AdaptiveConverter {Adaptive = Adaptive};
                Binding = value;
            }
        }

        public AdaptiveTrigger()
        {
            // Compares the binding result against false and starts with one setter that clears
            // Tag.
            Value = false;
            Setters.Add(new Setter(FrameworkElement.TagProperty, null));
        }
    }
}
