/*
 * Shows a placeholder for an element whose saved data it keeps: a FallbackElementView sized to the
 * element, with an optional image and tooltip. SetSaveInfo stores its argument, and GetSaveInfo
 * hands back that same object. The tooltip comes from a template filled with the friendly name
 * from the save info, or with the plain name when the friendly name is blank. Once initialized,
 * the element is locked.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Sytazo.Paint.Framework;
using Sytazo.Storage;

namespace Sytazo.Paint.Features.Elements
{
    public class FallbackElement : Element, ISavable<FallbackElementSaveInfo>, IElementInitialize
    {
        private string toolTipMessageTemplate = string.Empty;
        private string originalName = string.Empty;
        private FallbackElementView? fallbackElementView;
        private FallbackElementSaveInfo? fallbackElementSaveInfo;

        public void SetToolTipMessageTemplate(string message)
        {
            this.toolTipMessageTemplate = message;
            if (!string.IsNullOrWhiteSpace(this.toolTipMessageTemplate))
            {
                // The name is passed as argument {0}. For example, the template "Missing: {0}"
                // with the name "Chart" gives "Missing: Chart". A blank template leaves the
                // tooltip unchanged.
                this.fallbackElementView!.ToolTipMessage = string.Format(this.toolTipMessageTemplate, this.originalName);
            }
        }

        public string OriginalName
        {
            get => this.originalName;
            set
            {
                this.originalName = value;
                if (!string.IsNullOrWhiteSpace(this.toolTipMessageTemplate))
                {
                    var message = string.Format(this.toolTipMessageTemplate, this.originalName);
                    this.fallbackElementView!.ToolTipMessage = message;
                }
            }
        }

        public FallbackElement()
        {
            // Builds the view in the constructor, because the tooltip and image setters use it
            // without a null check.
            InitializeComponentManual();
        }

        private void InitializeComponentManual()
        {
            this.fallbackElementView = new FallbackElementView();
            // Binds the view's Width and Height to this element's, so the placeholder follows any
            // resize.
            this.fallbackElementView.SetBinding(WidthProperty,
                new Binding{ Source = this, Path = new PropertyPath(nameof(Width))});
            this.fallbackElementView.SetBinding(HeightProperty,
                new Binding { Source = this, Path = new PropertyPath(nameof(Height)) });
            Children.Add(this.fallbackElementView);
        }

        public FallbackElementSaveInfo GetSaveInfo()
        {
            // Returns null until SetSaveInfo has been called.
            return this.fallbackElementSaveInfo!;
        }

        public void SetSaveInfo(FallbackElementSaveInfo saveInfo)
        {
            this.Width = saveInfo.Width;
            this.Height = saveInfo.Height;
            this.OriginalName = string.IsNullOrWhiteSpace(saveInfo.SaveInfoMetadataFriendlyName)
                ? saveInfo.SaveInfoMetadataName
                : saveInfo.SaveInfoMetadataFriendlyName;
            this.fallbackElementSaveInfo = saveInfo;
        }

        public void OnInitialized(ElementInitializingContext elementInitializeContent)
        {
            this.SetIsLocked(true);
        }

        public void SetToolTipVisible(bool isToolTipVisible)
        {
            this.fallbackElementView!.IsToolTipVisible = isToolTipVisible;
        }

        public void SetImage(ImageSource image)
        {
            this.fallbackElementView!.Source = image;
        }
    }
}
