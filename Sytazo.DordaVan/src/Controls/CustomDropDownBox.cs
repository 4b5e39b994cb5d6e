/*
 * Shows a selected element next to a dropdown popup, both taken from the control template.
 * Applying the template looks up the status button and the popup by part name. A button click is
 * passed on as SelectedItemClick with this control as sender. The popup's placement callback is
 * built from the button's width, once when the template is applied and again on Loaded. ShowPopup,
 * HidePopup and TogglePopup only set the popup's IsOpen flag.
 */
#nullable enable
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Sytazo.DordaVan.Automation;
using Sytazo.DordaVan.Services.Windows;

namespace Sytazo.DordaVan.Controls
{
    [TemplatePart( Name = PartStatusButton, Type = typeof( Button ) )]
    [TemplatePart( Name = PartDropDownPopup, Type = typeof( Popup ) )]
    public class CustomDropDownBox : Control
    {
        static CustomDropDownBox()
        {
            // Makes WPF look up the theme style keyed by this type. Without it the control would
            // keep the base Control style, get no template, and never find its parts.
            DefaultStyleKeyProperty.OverrideMetadata( typeof( CustomDropDownBox ),
                new FrameworkPropertyMetadata( typeof( CustomDropDownBox ) ) );
        }

        #region PartName

        private const string PartStatusButton = "PART_StatusButton";
        private const string PartDropDownPopup = "PART_DropDownPopup";

        #endregion


        /// <summary>
        /// Null until a template supplying PART_StatusButton is applied. While it is null, no click
        /// is forwarded and the placement offset is 0.
        /// </summary>
        private Button? _statusButton;

        /// <summary>
        /// Null until a template supplying PART_DropDownPopup is applied, and while it is null
        /// ShowPopup, HidePopup and TogglePopup do nothing.
        /// </summary>
        protected Popup? DropDownPopup;

        public static readonly DependencyProperty SelectedContentProperty =
            DependencyProperty.Register( nameof( SelectedContent ), typeof( FrameworkElement ),
                typeof( CustomDropDownBox ),
                new PropertyMetadata( null, ( o, args ) =>
                {
                    // Replacing the content first detaches the old element from the logical tree
                    // and then attaches the new one. This lets resource lookup, inherited
                    // properties and ElementName bindings inside it resolve through this control.
                    var box = (CustomDropDownBox)o;
                    box.RemoveLogicalChild( args.OldValue );
                    box.AddLogicalChild( args.NewValue );
                } ) );

        /// <summary>
        /// Unlike SelectedContent, this property has no change callback, so the popup content is
        /// not added as a logical child here.
        /// </summary>
        public static readonly DependencyProperty PopupContentProperty =
            DependencyProperty.Register( nameof( PopupContent ), typeof( FrameworkElement ), typeof( CustomDropDownBox ),
                new PropertyMetadata( null ) );

        public static readonly DependencyProperty ApartClickAndDropDownProperty =
            DependencyProperty.Register( nameof( ApartClickAndDropDown ), typeof( bool ), typeof( CustomDropDownBox ),
                new PropertyMetadata( false ) );

        public FrameworkElement SelectedContent
        {
            get => (FrameworkElement)GetValue( SelectedContentProperty );
            set => SetValue( SelectedContentProperty, value );
        }

        public FrameworkElement PopupContent
        {
            get => (FrameworkElement)GetValue( PopupContentProperty );
            set => SetValue( PopupContentProperty, value );
        }

        /// <summary>
        /// 是否允许分开点击和下拉
        /// </summary>
        public bool ApartClickAndDropDown
        {
            get => (bool)GetValue( ApartClickAndDropDownProperty );
            set => SetValue( ApartClickAndDropDownProperty, value );
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            InitPart();
        }

        private void InitPart()
        {
            // The `as` casts yield null when a part is missing or has another type. The template
            // still applies, and later calls skip that part.
            _statusButton = GetTemplateChild( PartStatusButton ) as Button;
            DropDownPopup = GetTemplateChild( PartDropDownPopup ) as Popup;

            if( _statusButton != null )
            {
                // The button's event args are passed on unchanged, but the sender becomes this
                // control rather than the button.
                _statusButton.Click += ( s, e ) => { this.OnSelectedItemClick( e ); };
            }

            if( DropDownPopup != null )
            {
                DropDownPopup.CustomPopupPlacementCallback = GetPlacementCallback();

                // Before layout the button's ActualWidth is still 0, so the callback is rebuilt on
                // Loaded, when the button has a measured width.
                Loaded += ( s, e ) =>
                {
                    DropDownPopup.CustomPopupPlacementCallback = GetPlacementCallback();
                };
            }
        }


        /// <summary>
        /// Virtual so subclasses can supply a different placement. It reads the current
        /// ActualWidth, which is why calling it before and after layout gives different offsets.
        /// </summary>
        protected virtual CustomPopupPlacementCallback GetPlacementCallback()
        {
            // The horizontal offset is the negative button width, read once per call and not
            // tracked afterwards: an 80-wide button gives -80, and a missing button gives 0.
            var popWidth = _statusButton?.ActualWidth ?? 0;
            return PopupPlacement.BottomLeft( DropDownPopup, -popWidth, 0 );
        }

        /// <summary>
        /// Gives UI automation a peer specific to this control instead of the default one for
        /// Control.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new CustomDropDownBoxAutomationPeer( this );
        }

        public void ShowPopup()
        {
            if( DropDownPopup != null )
            {
                DropDownPopup.IsOpen = true;
            }
        }

        public void HidePopup()
        {
            if( DropDownPopup != null )
            {
                DropDownPopup.IsOpen = false;
            }
        }

        public void TogglePopup()
        {
            if( DropDownPopup != null )
            {
                // Flips the current state, so a closed popup opens and an open one closes.
                DropDownPopup.IsOpen = !DropDownPopup.IsOpen;
            }
        }

        /// <summary>
        /// 显示内容区被点击时间
        /// </summary>
        public event RoutedEventHandler? SelectedItemClick;

        /// <summary>
        /// Virtual hook between the button click and the event. An override that skips the base
        /// call stops SelectedItemClick from being raised.
        /// </summary>
        protected virtual void OnSelectedItemClick( RoutedEventArgs e )
        {
            SelectedItemClick?.Invoke( this, e );
        }
    }
}
