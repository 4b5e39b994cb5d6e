/*
 * Builds the eraser icon as a vector drawing and caches one rendered copy of it.
 * CreateEraserDrawing stacks five filled geometries into a DrawingGroup and returns a fresh group
 * on every call. GetEraserDrawingVisual renders that drawing once into a DrawingVisual kept in a
 * static field. It then hands that same instance to every later caller, including EraserView.
 */
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Inks.Resources;

internal static class CornerRadiusRectangleEraserViewBuilder
{
    /// <summary>
    /// Null until the first GetEraserDrawingVisual call, then kept and reused; nothing here resets
    /// it.
    /// </summary>
    private static DrawingVisual drawingVisual;

    /// <summary>
    /// Geometries and brushes are created anew on each call, so the returned group is separate from
    /// the one rendered into the cached visual.
    /// </summary>
    public static Drawing CreateEraserDrawing()
    {
        // 底部半透明深灰
        var shadowDrawing = new GeometryDrawing
        {
            Geometry = Geometry.Parse("M0,5.0093855C0,2.24277828,2.2303666,0,5.00443555,0L24.9955644,0C27.7594379,0,30,2.23861485,30,4.99982044L30,17.9121669C30,20.6734914,30,25.1514578,30,27.9102984L30,40.0016889C30,42.7621799,27.7696334,45,24.9955644,45L5.00443555,45C2.24056212,45,0,42.768443,0,39.9906145L0,5.0093855z"),
            Brush = new SolidColorBrush(Color.FromArgb(0x33, 0x00, 0x00, 0x00))
        };

        // 本体浅灰白
        var bodyDrawing = new GeometryDrawing
        {
            Geometry = new RectangleGeometry(new Rect(1, 1, 28, 43), 4, 4),
            Brush = new SolidColorBrush(Color.FromArgb(0xFF, 0xF2, 0xEE, 0xEB))
        };

        // 本体边框灰白
        var borderDrawing1 = new GeometryDrawing
        {
            Geometry = Geometry.Parse("M1,5.00672201C1,2.79387055,2.79412025,1,4.99683887,1L25.0031611,1C27.2105543,1,29,2.79291122,29,5.00672201L29,39.993278C29,42.2061295,27.2058797,44,25.0031611,44L4.99683887,44C2.78944571,44,1,42.2070888,1,39.993278L1,5.00672201z M1.66666667,5.16533587C1.66666667,3.23307422,3.23523169,1.66666667,5.16656805,1.66666667L24.8334319,1.66666667C26.7663741,1.66666667,28.3333333,3.22400386,28.3333333,5.16533587L28.3333333,39.8346641C28.3333333,41.7669258,26.7647683,43.3333333,24.8334319,43.3333333L5.16656805,43.3333333C3.23362589,43.3333333,1.66666667,41.7759961,1.66666667,39.8346641L1.66666667,5.16533587z"),
            Brush = new SolidColorBrush(Color.FromArgb(0x4C, 0xFF, 0xFF, 0xFF))
        };

        // Semi-transparent white bar shapes, listed before lineDrawing so the darker bars paint on
        // top of them.
        var lineDrawing1 = new GeometryDrawing
        {
            Geometry = Geometry.Parse("M21,29.1666667L21,16.1666667C21,14.7859548 19.8807119,13.6666667 18.5,13.6666667 17.1192881,13.6666667 16,14.7859548 16,16.1666667L16,29.1666667C16,30.5473785 17.1192881,31.6666667 18.5,31.6666667 19.8807119,31.6666667 21,30.5473785 21,29.1666667z M14,29.1666667L14,16.1666667C14,14.7859548 12.8807119,13.6666667 11.5,13.6666667 10.1192881,13.6666667 9,14.7859548 9,16.1666667L9,29.1666667C9,30.5473785 10.1192881,31.6666667 11.5,31.6666667 12.8807119,31.6666667 14,30.5473785 14,29.1666667z"),
            Brush = new SolidColorBrush(Color.FromArgb(0x4C, 0xFF, 0xFF, 0xFF))
        };

        // Semi-transparent black bar shapes, the topmost layer.
        var lineDrawing = new GeometryDrawing
        {
            Geometry = Geometry.Parse(
                "M20,29.1666667L20,16.1666667C20,15.3382395 19.3284271,14.6666667 18.5,14.6666667 17.6715729,14.6666667 17,15.3382395 17,16.1666667L17,29.1666667C17,29.9950938 17.6715729,30.6666667 18.5,30.6666667 19.3284271,30.6666667 20,29.9950938 20,29.1666667z M13,29.1666667L13,16.1666667C13,15.3382395 12.3284271,14.6666667 11.5,14.6666667 10.6715729,14.6666667 10,15.3382395 10,16.1666667L10,29.1666667C10,29.9950938 10.6715729,30.6666667 11.5,30.6666667 12.3284271,30.6666667 13,29.9950938 13,29.1666667z"),
            Brush = new SolidColorBrush(Color.FromArgb(0x26, 0x00, 0x00, 0x00))
        };

        // Children render in list order, so each later drawing paints over the earlier ones,
        // starting with the shadow at the bottom.
        var group = new DrawingGroup
        {
            Children =
            {
                shadowDrawing,
                bodyDrawing,
                borderDrawing1,
                lineDrawing1,
                lineDrawing
            }
        };
        return group;
    }

    /// <summary>
    /// Renders on the first call only; later calls return the cached instance, so all callers share
    /// one DrawingVisual.
    /// </summary>
    public static DrawingVisual GetEraserDrawingVisual()
    {
        if (DrawingVisual == null)
        {
            var drawingVisual = new DrawingVisual();
            // Content belongs to the visual only once the DrawingContext is closed, which the
            // using block does on exit; the visual is cached after that.
            using (var drawingContext = drawingVisual.RenderOpen())
            {
                drawingContext.DrawDrawing(CreateEraserDrawing());
            }

            DrawingVisual = drawingVisual;
        }

        return DrawingVisual;
    }

    /// <summary>
    /// Private wrapper over the static field; GetEraserDrawingVisual reads and writes the cache
    /// only through it.
    /// </summary>
    private static DrawingVisual DrawingVisual
    {
        get => drawingVisual;
        set => drawingVisual = value;
    }
}
