/*
 * Holds the fill choices for one surface: a color brush, rich text, an image brush and a texture.
 */
using Sytazo.Windows.TextEditorPlus.Storage;
using System.Windows.Media;

namespace Sytazo.Paint.Features.Elements.Geometry3D;

public class SurfaceInfo
{
    private Brush colorFill;
    private RichTextSaveInfo textFill;
    private ImageBrush imageFill;
    private ImageBrush texture;

    public Brush ColorFill
    {
        get => this.colorFill;
        set => this.colorFill = value;
    }

    public RichTextSaveInfo TextFill
    {
        get => this.textFill;
        set => this.textFill = value;
    }

    public ImageBrush ImageFill
    {
        get => this.imageFill;
        set => this.imageFill = value;
    }

    public ImageBrush Texture
    {
        get => this.texture;
        set => this.texture = value;
    }

    public SurfaceInfo DeepClone()
    {
        // The brushes are cloned, so the copy can be changed or frozen apart from the source;
        // TextFill is copied by reference and stays shared.
        return new SurfaceInfo
        {
            ColorFill = this.ColorFill?.Clone(),
            TextFill  = this.TextFill,
            ImageFill = this.ImageFill?.Clone(),
            Texture   = this.Texture?.Clone()
        };
    }
}
