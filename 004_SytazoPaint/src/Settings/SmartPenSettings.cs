using System;
using System.ComponentModel;
using System.Windows;

namespace Sytazo.Paint.Settings
{
    /// <summary>
    /// The smart pen is a combination function of selector and pen: 
    /// when the cursor is in the selection mode, select the shape if a shape is under the cursor; while in the writing mode, switch to the selector when a shape is under the cursor.
    /// bug 78248 【Paint】【V8.0P2】【性能】【笔类】同页面，使用铅笔书写，光标在选择上方时，切换光标可现书写光标        
    /// </summary>
    public class SmartPenSettings : BoardAttachedSettings
    {
        #region Dependency properties

        public static readonly DependencyProperty SmartPenSettingsProperty;

        static SmartPenSettings()
        {
            SmartPenSettingsProperty = RegisterDependencyProperty<SmartPenSettings>();
        }

        #endregion Dependency properties

        protected override void OnEnabled()
        {
            if (DesignerProperties.GetIsInDesignMode(Board))
            {
                return;
            }
            SmartPen.Enable(Window.GetWindow(Board));
            FilterSettingsUtil.EnableFilter<SmartPenSelectionButtonFilter>(Board).OnCanBeActivated =
                FilterSettingsUtil.DelegateTo(() => OnCanSelect);
            FilterSettingsUtil.EnableFilter<SmartPenPressureFilter>(Board).OnCanBeActivated =
                FilterSettingsUtil.DelegateTo(() => OnCanWrite);
        }

        protected override void OnDisabled()
        {
            FilterSettingsUtil.DisableFilter<SmartPenSelectionButtonFilter>(Board);
            FilterSettingsUtil.DisableFilter<SmartPenPressureFilter>(Board);
        }

        public Predicate<Mode> OnCanWrite { get; set; }

        public Predicate<Mode> OnCanSelect { get; set; }
    }
}
