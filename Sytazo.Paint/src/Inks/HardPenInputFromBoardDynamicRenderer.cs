/*
 * Dynamic renderer that rewrites each incoming stylus point batch in place on down, move and up.
 * It maps the points through TransformFromBoard before the base renderer handles them, and fixes
 * the pressure at 0.5 when the board settings ask to ignore pressure.
 */
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Settings;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows;

namespace Sytazo.Paint.Inks;

public class HardPenInputFromBoardDynamicRenderer : DynamicRenderer
{
    public HardPenInputFromBoardDynamicRenderer(InkCanvas inkCanvas) : base(inkCanvas)
    {
    }

    /// <summary>
    /// A default WPF Matrix is the identity, so until the matrix is set the points pass through
    /// unchanged.
    /// </summary>
    private Matrix _transformFromBoard;

    public Matrix TransformFromBoard
    {
        get => _transformFromBoard;
        set => _transformFromBoard = value;
    }

    protected override void OnDown(StylusPointCollectionInfo stylusPointCollectionInfo)
    {
        CollectPoints(stylusPointCollectionInfo.StylusPlugInCollection);
        base.OnDown(stylusPointCollectionInfo);
    }

    protected override void OnMove(StylusPointCollectionInfo stylusPointCollectionInfo)
    {
        CollectPoints(stylusPointCollectionInfo.StylusPlugInCollection);
        base.OnMove(stylusPointCollectionInfo);
    }

    protected override void OnUp(StylusPointCollectionInfo stylusPointCollectionInfo)
    {
        CollectPoints(stylusPointCollectionInfo.StylusPlugInCollection);
        base.OnUp(stylusPointCollectionInfo);
    }

    private void CollectPoints(StylusPointCollection stylusPlugInCollection)
    {
        TransformPoints(stylusPlugInCollection, TransformFromBoard);
    }

    /// <summary>
    /// StylusPoint is a struct, so each changed copy has to be written back at its index, or the
    /// collection would keep the original values.
    /// </summary>
    private void TransformPoints(StylusPointCollection points, Matrix matrix)
    {
        for (var index = 0; index < points.Count; index++)
        {
            var point = points[index];
            var realPoint = point.ToPoint();
            realPoint = matrix.Transform(realPoint);
            point.X = realPoint.X;
            point.Y = realPoint.Y;
            if (InkBoardSettings.IgnorePressure)
            {
                point.PressureFactor = 0.5f;
            }

            points[index] = point;
        }
    }
}
