/*
 * An about-dialog variant that reuses the base constructor unchanged and then switches the visual
 * layout to the whiteboard scene.
 */
using System.Windows;
using System.Windows.Data;

namespace Sytazo.DordaVan.Controls;

public class EasiIwbAboutDialog : EasiAboutDialog
{
    public EasiIwbAboutDialog(
        Binding newImageVisibility,
        Binding updateVisibility,
        Binding downloadVisibility,
        Binding forceVisibility,
        Binding easiNoteDownloadVisibility)
        : base(newImageVisibility, updateVisibility, downloadVisibility, forceVisibility, easiNoteDownloadVisibility)
    {
        // Runs after the base constructor has set PcScene, so this state replaces it.
        VisualStateManager.GoToElementState(this, "IwbScene", false);
    }
}
