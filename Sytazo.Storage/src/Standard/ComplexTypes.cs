/*
 * Converts WPF brushes into storable brush objects that can be written to and read from
 * StorableNode trees, and back again. Brush's implicit operators dispatch on the concrete WPF or
 * storable type to one of four subclasses (solid color, image, linear gradient, radial gradient)
 * and return null for anything else. Image brushes keep their picture outside the node: Deparse
 * registers a file path with the IReferenceManager and stores the returned id. Parse, ConvertBack
 * and TryGetImageUri look that id up again, so SetReferenceManager must be called before any of
 * these steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Sytazo.ComponentModel;

namespace Sytazo.Storage.Standard;

/// <summary>
///     具有更复杂编码结构的存储数据类型
/// </summary>
public abstract class ComplexType : IStorableType
{
    /// <summary>
    /// Used by ImageBrush's Deparse, Parse, ConvertBack and TryGetImageUri. It stays null until
    /// SetReferenceManager is called.
    /// </summary>
    protected IReferenceManager ReferenceManager;

    /// <summary>
    ///     将存储对象编码为节点信息
    /// </summary>
    public abstract StorableNode Deparse();

    /// <summary>
    ///     从存储节点解码为存储对象
    /// </summary>
    public abstract void Parse(StorableNode node);

    public void SetReferenceManager(IReferenceManager referenceManager)
    {
        ReferenceManager = referenceManager;
    }
}

/// <summary>
///     笔刷
/// </summary>
public abstract class Brush : ComplexType
{
    /// <summary>
    /// Defaults to 1, so a brush whose node holds no parsable opacity stays fully opaque.
    /// </summary>
    public double Opacity { get; set; } = 1;

    public static implicit operator Brush(System.Windows.Media.Brush brush)
    {
        return Convert(brush);
    }

    public static implicit operator System.Windows.Media.Brush(Brush brush)
    {
        return ConvertBack(brush);
    }

    private static Brush Convert(System.Windows.Media.Brush brush)
    {
        // A null WPF brush, or any brush type not matched below, converts to null.
        if (brush == null)
            return null;
        if (brush is SolidColorBrush scbrush)
        {
            // Alpha is premultiplied by opacity and truncated, so A 200 with Opacity 0.5 is stored
            // as A 100. ColorBrush.Deparse writes only the color, so after a reload Opacity is 1
            // and the premultiplied alpha alone gives the same look.
            var color = scbrush.Color;
            return new ColorBrush
            {
                Color = new Color
                {
                    A = (byte)(color.A * scbrush.Opacity),
                    R = color.R,
                    G = color.G,
                    B = color.B
                },
                Opacity = scbrush.Opacity
            };
        }

        // Gradient stops are kept as the collection's invariant-culture text and rebuilt with
        // GradientStopCollection.Parse in ConvertBack.
        if (brush is System.Windows.Media.LinearGradientBrush lgbrush)
            return new LinearGradientBrush
            {
                StartPoint = (Point)lgbrush.StartPoint,
                EndPoint = (Point)lgbrush.EndPoint,
                GradientStops = lgbrush.GradientStops.ToString(System.Globalization.CultureInfo.InvariantCulture),
                Opacity = lgbrush.Opacity
            };
        if (brush is System.Windows.Media.RadialGradientBrush rgbrush)
            return new RadialGradientBrush
            {
                Center = (Point)rgbrush.Center,
                GradientOrigin = (Point)rgbrush.GradientOrigin,
                GradientStops = rgbrush.GradientStops.ToString(System.Globalization.CultureInfo.InvariantCulture),
                RadiusX = rgbrush.RadiusX,
                RadiusY = rgbrush.RadiusY,
                Opacity = rgbrush.Opacity
            };
        // Only BitmapImage sources are stored; any other image source gives a null storable brush.
        if (brush is System.Windows.Media.ImageBrush ibrush)
        {
            if (!(ibrush?.ImageSource is BitmapImage imageSource))
                return null;
            if (DebuggingProperties.IsDebug &&
                imageSource.UriSource != null &&
                imageSource.UriSource.AbsoluteUri.StartsWith("pack://application",
                    StringComparison.InvariantCultureIgnoreCase))
                throw new InvalidOperationException("不能将程序集资源作为存储资源保存，请使用 ImageBrush 等将资源转换为文件引用。" +
                                                    imageSource.UriSource.AbsoluteUri);
            Uri source = null;
            // A URI pointing at an existing local file becomes a FileUri, which Deparse later
            // registers with the reference manager. Any other URI is kept as an AppUri holding its
            // absolute form.
            if (imageSource.UriSource != null)
            {
                var sourcePath = imageSource.UriSource.LocalPath;
                if (System.IO.File.Exists(sourcePath))
                    source = new FileUri(sourcePath);
                else
                    source = new AppUri(imageSource.UriSource.AbsoluteUri);
            }
            else if (imageSource.StreamSource != null)
            {
                // For stream-backed images, the path from GetImageFilePath is used when that file
                // exists. Otherwise the bitmap is re-encoded as PNG into a new GUID-named file in
                // the temp folder, so there is a file to reference.
                var fileName = imageSource.GetImageFilePath();
                if (System.IO.File.Exists(fileName))
                {
                    source = new FileUri(fileName);
                }
                else
                {
                    var temp = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".png");
                    using (var fileStream = new System.IO.FileStream(temp, System.IO.FileMode.Create))
                    {
                        var encoder = new PngBitmapEncoder();
                        encoder.Frames.Add(BitmapFrame.Create(imageSource));
                        encoder.Save(fileStream);
                    }

                    source = new FileUri(temp);
                }
            }

            // Only a MatrixTransform is kept. Any other RelativeTransform type is dropped and the
            // matrix stays null.
            var matrixTransform = ibrush.RelativeTransform as MatrixTransform;
            Matrix matrix = null;
            if (matrixTransform != null)
                matrix = (Matrix)matrixTransform.Value;

            return new ImageBrush
            {
                Source = source,
                Stretch = ibrush.Stretch,
                TileMode = ibrush.TileMode,
                ViewboxUnits = ibrush.ViewboxUnits,
                ViewportUnits = ibrush.ViewportUnits,
                Viewbox = (Rect)ibrush.Viewbox,
                Viewport = (Rect)ibrush.Viewport,
                Opacity = ibrush.Opacity,
                RelativeMatrixTransform = matrix
            };
        }

        return null;
    }


    private static System.Windows.Media.Brush ConvertBack(Brush brush)
    {
        if (brush is ColorBrush cbrush)
        {
            var color = cbrush.Color;
            // Reverses the premultiply from Convert: stored A 100 with Opacity 0.5 gives A 200.
            // Opacity 0 gives alpha 0 instead of dividing by zero. Truncation makes round trips
            // inexact: A 255 at 0.3 is stored as 76 and comes back as 253.
            byte alpha = 0;
            if (cbrush.Opacity != 0)
                alpha = (byte)(color.A / cbrush.Opacity);
            var scbrush = new SolidColorBrush(new System.Windows.Media.Color
            {
                A = alpha,
                R = color.R,
                G = color.G,
                B = color.B
            });
            scbrush.Opacity = cbrush.Opacity;
            return scbrush;
        }

        if (brush is LinearGradientBrush lgbrush)
        {
            var lgb = new System.Windows.Media.LinearGradientBrush { StartPoint = (System.Windows.Point)lgbrush.StartPoint, EndPoint = (System.Windows.Point)lgbrush.EndPoint };
            lgb.GradientStops = System.Windows.Media.GradientStopCollection.Parse(lgbrush.GradientStops);
            lgb.Opacity = lgbrush.Opacity;
            return lgb;
        }

        if (brush is RadialGradientBrush rgbrush)
        {
            var rgb = new System.Windows.Media.RadialGradientBrush { Center = (System.Windows.Point)rgbrush.Center, GradientOrigin = (System.Windows.Point)rgbrush.GradientOrigin };
            rgb.GradientStops = System.Windows.Media.GradientStopCollection.Parse(rgbrush.GradientStops);
            rgb.RadiusX = rgbrush.RadiusX;
            rgb.RadiusY = rgbrush.RadiusY;
            rgb.Opacity = rgbrush.Opacity;
            return rgb;
        }

        if (brush is ImageBrush ibrush)
        {
            // An id is resolved through the brush's reference manager, and Source is replaced with
            // a FileUri, so the storable brush itself changes. An unknown id throws
            // ReferenceMissingException, whose message carries the count of alive references.
            if (ibrush.Source is IdUri idUri)
            {
                if (!ibrush.ReferenceManager.TryGet(idUri.Value, out var path))
                    throw new ReferenceMissingException(idUri.Value)
                    {
                        ExtendMessage =
                            $"Reference Count:{ibrush.ReferenceManager.EnumerateAliveReferences().Count()}"
                    };

                ibrush.Source = new FileUri(path);
            }

            // A local file that does not exist returns null. An IOException is passed to
            // ImageFix.TryFixImage, which may supply the brush through the ref argument. Any other
            // failure also returns null.
            var uri = new System.Uri(ibrush.Source.Value, UriKind.RelativeOrAbsolute);
            System.Windows.Media.ImageBrush image = null;
            try
            {
                if (uri.IsFile && !System.IO.File.Exists(uri.OriginalString))
                    return null;

                image = new System.Windows.Media.ImageBrush(new BitmapImage(uri));
            }
            catch (System.IO.IOException ex)
            {
                if (!ImageFix.TryFixImage(ex, uri, ref image))
                    return null;
            }
            catch (Exception)
            {
                return null;
            }

            try
            {
                image.Stretch = ibrush.Stretch;
                image.TileMode = ibrush.TileMode;
                image.Opacity = ibrush.Opacity;

                // Unset units and a null viewbox, viewport or matrix leave the WPF defaults in
                // place. Any exception while copying these settings yields null.
                if (ibrush.ViewboxUnits.HasValue)
                    image.ViewboxUnits = ibrush.ViewboxUnits.Value;

                if (ibrush.ViewportUnits.HasValue)
                    image.ViewportUnits = ibrush.ViewportUnits.Value;

                if (ibrush.Viewbox != null)
                    image.Viewbox = (System.Windows.Rect)ibrush.Viewbox;

                if (ibrush.Viewport != null)
                    image.Viewport = (System.Windows.Rect)ibrush.Viewport;

                if (ibrush.RelativeMatrixTransform != null)
                    image.RelativeTransform = new MatrixTransform((System.Windows.Media.Matrix)ibrush.RelativeMatrixTransform);

                return image;
            }
            catch (Exception)
            {
                return null;
            }
        }

        return null;
    }

    /// <summary>
    /// Resolves the source the same way as ConvertBack, including replacing an id with a FileUri.
    /// Returns true only when the result is an existing local file; non-image brushes return false.
    /// </summary>
    public bool TryGetImageUri(out Uri imageUri)
    {
        if (this is not ImageBrush image)
        {
            imageUri = null;
            return false;
        }

        if (image.Source is IdUri idUri)
        {
            if (!image.ReferenceManager.TryGet(idUri.Value, out var path))
                throw new ReferenceMissingException(idUri.Value)
                {
                    ExtendMessage = $"Reference Count:{image.ReferenceManager.EnumerateAliveReferences().Count()}"
                };

            image.Source = new FileUri(path);
        }

        var uri = new System.Uri(image.Source.Value, UriKind.RelativeOrAbsolute);
        if (uri.IsFile && System.IO.File.Exists(uri.OriginalString))
        {
            // The cast turns the System.Uri back into the storable Uri type.
            imageUri = (Uri)uri;
            return true;
        }

        imageUri = null;
        return false;
    }
}

/// <summary>
///     纯色笔刷
/// </summary>
[ComplexType(typeof(Brush), "ColorBrush")]
public class ColorBrush : Brush
{
    /// <summary>
    ///     颜色
    /// </summary>
    public Color Color { get; set; }

    /// <summary>
    /// Opacity is not written, because Convert has already folded it into the color's alpha.
    /// </summary>
    public override StorableNode Deparse()
    {
        return new StorableNode($"{nameof(ColorBrush)}")
        {
            Value = Color.Encode()
        };
    }

    public override void Parse(StorableNode node)
    {
        Color = Color.Parse(node.StringValue);
    }
}

/// <summary>
///     图片笔刷
/// </summary>
[ComplexType(typeof(Brush), "ImageBrush")]
public class ImageBrush : Brush
{
    /// <summary>
    ///     源文件路径
    /// </summary>
    public Uri Source { get; set; }

    /// <summary>
    ///     Stretch
    /// </summary>
    public Stretch Stretch { get; set; } = Stretch.None;

    /// <summary>
    ///     TileMode
    /// </summary>
    public System.Windows.Media.TileMode TileMode { get; set; } = System.Windows.Media.TileMode.None;

    /// <summary>
    ///     每一块图像上应用的内容的触发之前的 viewbox 转变的坐标系
    /// </summary>
    public BrushMappingMode? ViewboxUnits { get; set; }

    /// <summary>
    ///     每个重复的图块被触发之前，画刷的 viewport 转换的坐标系。
    /// </summary>
    public BrushMappingMode? ViewportUnits { get; set; }

    /// <summary>
    ///     视口（viewbox）
    /// </summary>
    public Rect Viewbox { get; set; }

    /// <summary>
    ///     视图（viewport）
    /// </summary>
    public Rect Viewport { get; set; }

    /// <summary>
    ///     描述对此画刷的矩阵转换
    /// </summary>
    public Matrix RelativeMatrixTransform { get; set; }

    public override StorableNode Deparse()
    {
        if (Source == null)
            throw new InvalidOperationException("Source is null");

        // Deparse changes Source to an IdUri. A FileUri path is registered through Add, and an
        // existing IdUri gets one more reference through AddReference; both calls return the id
        // that is stored. Other kinds, such as AppUri, are written unchanged. Each repeated
        // Deparse therefore adds another reference.
        if (Source is FileUri)
            Source = new IdUri(ReferenceManager.Add(Source.Value));
        else if (Source is IdUri)
            Source = new IdUri(ReferenceManager.AddReference(Source.Value));

        if (DebuggingProperties.IsDebug && Source.Value.StartsWith("pack://application",
                StringComparison.InvariantCultureIgnoreCase))
            throw new InvalidOperationException("不能将程序集资源作为存储资源保存，请使用 ImageBrush 等将资源转换为文件引用。" + Source.Value);

        // Stretch and TileMode are written by enum name, which is the form Enum.Parse in Parse
        // expects.
        var attributes = new Dictionary<string, object>
        {
            { nameof(Source), Source.Encode() },
            { nameof(Stretch), Stretch.ToString() },
            { nameof(TileMode), TileMode.ToString() },
            { nameof(Opacity), Opacity.ToString(System.Globalization.CultureInfo.InvariantCulture) }
        };
        // Units are written only when set, so Parse leaves them null when they are absent.
        if (ViewboxUnits != null)
            attributes.Add(nameof(ViewboxUnits), ViewboxUnits.ToString());
        if (ViewportUnits != null)
            attributes.Add(nameof(ViewportUnits), ViewportUnits.ToString());
        var node = new StorableNode($"{nameof(ImageBrush)}", attributes);
        // Viewbox, Viewport and the matrix are nested as child nodes renamed after their property,
        // which is how Parse finds them with GetNode.
        if (Viewbox != null)
        {
            var n = Viewbox.Deparse();
            n.Name = nameof(Viewbox);
            node.AddChild(n);
        }

        if (Viewport != null)
        {
            var n = Viewport.Deparse();
            n.Name = nameof(Viewport);
            node.AddChild(n);
        }

        if (RelativeMatrixTransform != null)
        {
            var n = RelativeMatrixTransform.Deparse();
            n.Name = nameof(RelativeMatrixTransform);
            node.AddChild(n);
        }

        return node;
    }

    public override void Parse(StorableNode node)
    {
        var source = node.GetChildValue(nameof(Source), "");
        Source = Uri.Create(source);
        // When Uri.Create yields null, the raw text is looked up as a reference id. A hit becomes
        // a FileUri and a miss becomes an AppUri.
        if (Source == null)
        {
            if (!ReferenceManager.TryGet(source, out var path))
                Source = new AppUri(source);
            else
                Source = new FileUri(path);
        }
        else if (Source is IdUri)
        {
            // An IdUri must resolve to a path. Otherwise ReferenceMissingException is thrown,
            // carrying the raw source text.
            if (ReferenceManager.TryGet(Source.Value, out var path))
                Source = new FileUri(path);
            else
                throw new ReferenceMissingException(Source.Value)
                {
                    ExtendMessage = "Source StringValue:" + source
                };
        }

        // Stretch and TileMode are required, because Enum.Parse throws on the empty default when
        // either value is missing.
        Stretch = (Stretch)Enum.Parse(typeof(Stretch), node.GetChildValue(nameof(Stretch), ""));
        TileMode = (System.Windows.Media.TileMode)Enum.Parse(typeof(System.Windows.Media.TileMode),
            node.GetChildValue(nameof(TileMode), ""));
        // TryParse uses the invariant culture, matching the invariant text that Deparse writes.
        if (double.TryParse(node.GetChildValue(nameof(Opacity), ""),
                System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands,
                System.Globalization.CultureInfo.InvariantCulture, out var opacity)) Opacity = opacity;
        var viewboxUnits = node.GetChildValue(nameof(ViewboxUnits), "");
        if (!string.IsNullOrEmpty(viewboxUnits))
            ViewboxUnits = (BrushMappingMode)Enum.Parse(typeof(BrushMappingMode), viewboxUnits);
        var viewportUnits = node.GetChildValue(nameof(ViewportUnits), "");
        if (!string.IsNullOrEmpty(viewportUnits))
            ViewportUnits = (BrushMappingMode)Enum.Parse(typeof(BrushMappingMode), viewportUnits);

        var viewboxNode = node.GetNode(nameof(Viewbox));
        if (viewboxNode != null)
        {
            // Each nested object is created fresh and filled only when its child node exists.
            // Otherwise the property keeps its previous value.
            Viewbox = new Rect();
            Viewbox.Parse(viewboxNode);
        }

        var viewportNode = node.GetNode(nameof(Viewport));
        if (viewportNode != null)
        {
            Viewport = new Rect();
            Viewport.Parse(viewportNode);
        }

        var relativeMatrixTransformNode = node.GetNode(nameof(RelativeMatrixTransform));
        if (relativeMatrixTransformNode != null)
        {
            RelativeMatrixTransform = new Matrix();
            RelativeMatrixTransform.Parse(relativeMatrixTransformNode);
        }
    }
}

/// <summary>
///     线性渐变笔刷
/// </summary>
[ComplexType(typeof(Brush), "LinearGradientBrush")]
public class LinearGradientBrush : Brush
{
    public Point StartPoint { get; set; }
    public Point EndPoint { get; set; }
    public string GradientStops { get; set; }

    public override StorableNode Deparse()
    {
        // Opacity is handed to the node as a double rather than as preformatted text; how it is
        // written is up to StorableNode.
        return new StorableNode($"{nameof(LinearGradientBrush)}", new Dictionary<string, object>
        {
            { nameof(StartPoint), StartPoint.Encode() },
            { nameof(EndPoint), EndPoint.Encode() },
            { nameof(GradientStops), GradientStops },
            { nameof(Opacity), Opacity }
        });
    }

    public override void Parse(StorableNode node)
    {
        GradientStops = node.GetChildValue(nameof(GradientStops), "");
        // A point whose text fails TryDecode stays at the new Point's default value. Opacity
        // changes only when the stored text parses.
        StartPoint = new Point();
        StartPoint.TryDecode(node.GetChildValue(nameof(StartPoint), ""));
        EndPoint = new Point();
        EndPoint.TryDecode(node.GetChildValue(nameof(EndPoint), ""));
        if (double.TryParse(node.GetChildValue(nameof(Opacity), ""),
                System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands,
                System.Globalization.CultureInfo.InvariantCulture, out var opacity)) Opacity = opacity;
    }
}

/// <summary>
///     径向渐变笔刷
/// </summary>
[ComplexType(typeof(Brush), "RadialGradientBrush")]
public class RadialGradientBrush : Brush
{
    public Point Center { get; set; }
    public Point GradientOrigin { get; set; }
    public double RadiusX { get; set; }
    public double RadiusY { get; set; }
    public string GradientStops { get; set; }

    public override StorableNode Deparse()
    {
        return new StorableNode($"{nameof(RadialGradientBrush)}", new Dictionary<string, object>
        {
            { nameof(Center), Center.Encode() },
            { nameof(GradientOrigin), GradientOrigin.Encode() },
            { nameof(GradientStops), GradientStops },
            { nameof(RadiusX), RadiusX },
            { nameof(RadiusY), RadiusY },
            { nameof(Opacity), Opacity }
        });
    }

    public override void Parse(StorableNode node)
    {
        GradientStops = node.GetChildValue(nameof(GradientStops), "");
        Center = new Point();
        Center.TryDecode(node.GetChildValue(nameof(Center), ""));
        GradientOrigin = new Point();
        GradientOrigin.TryDecode(node.GetChildValue(nameof(GradientOrigin), ""));
        // Radii and Opacity are each set only when their text parses, so missing values keep the
        // current ones (0, 0 and 1 on a new instance).
        if (double.TryParse(node.GetChildValue(nameof(RadiusX), ""),
                System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands,
                System.Globalization.CultureInfo.InvariantCulture, out var radiusX)) RadiusX = radiusX;
        if (double.TryParse(node.GetChildValue(nameof(RadiusY), ""),
                System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands,
                System.Globalization.CultureInfo.InvariantCulture, out var radiusY)) RadiusY = radiusY;
        if (double.TryParse(node.GetChildValue(nameof(Opacity), ""),
                System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands,
                System.Globalization.CultureInfo.InvariantCulture, out var opacity)) Opacity = opacity;
    }
}

/// <summary>
/// Tags a storable subclass with the base type it belongs to and a key. The brushes above pass
/// typeof(Brush) and their own class name.
/// </summary>
public class ComplexTypeAttribute : Attribute
{
    public ComplexTypeAttribute(Type type, string key)
    {
        Belong = type;
        Key = key;
    }

    public Type Belong { get; }

    public string Key { get; }
}
