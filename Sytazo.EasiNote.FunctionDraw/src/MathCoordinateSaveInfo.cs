/*
 * Declares what a function coordinate system persists as an ElementSaveInfo, with each property
 * mapped by SaveInfoMember to the key it is stored under, which does not always match the property
 * name.
 */
using Sytazo.Paint.Framework;
using Sytazo.Storage;
using Point = Sytazo.Storage.Standard.Point;

namespace Sytazo.EasiNote.FunctionDraw
{
    /// <summary>
    /// The saved state of a <see cref="MathCoordinateControl"/>: its origin on the slide, the arm ends as offsets
    /// from the origin, the plotted functions joined by ';', and the axis settings.
    /// </summary>
    [SaveInfoContract("MathCoordinate", Description = "函数坐标系")]
    public class MathCoordinateSaveInfo : ElementSaveInfo
    {
        /// <summary>
        /// Stored under the key RenderTransform_X. It is nullable, so unlike every other number
        /// here it can hold no value.
        /// </summary>
        [SaveInfoMember("RenderTransform_X", Description = "原点 X")]
        public double? RenderTransformX { get; set; }

        [SaveInfoMember("RenderTransform_Y", Description = "原点 Y")]
        public double? RenderTransformY { get; set; }

        /// <summary>
        /// Each arm end uses the storage Point, through the alias of Sytazo.Storage.Standard.Point,
        /// not the WPF Point.
        /// </summary>
        [SaveInfoMember("LeftPoint")]
        public Point LeftPoint { get; set; }

        [SaveInfoMember("RightPoint")]
        public Point RightPoint { get; set; }

        [SaveInfoMember("TopPoint")]
        public Point TopPoint { get; set; }

        [SaveInfoMember("BottomPoint")]
        public Point BottomPoint { get; set; }

        [SaveInfoMember("ZTopPoint")]
        public Point ZTopPoint { get; set; }

        [SaveInfoMember("ZBottomPoint")]
        public Point ZBottomPoint { get; set; }

        [SaveInfoMember("Functions", Description = "函数表达式，以 ; 分隔")]
        public string Functions { get; set; }

        /// <summary>
        /// These flags declare false as their default, which is also bool's own default, so they
        /// need no initializer.
        /// </summary>
        [SaveInfoMember("IsXReversed", DefaultValue = false)]
        public bool IsXReversed { get; set; }

        [SaveInfoMember("IsYReversed", DefaultValue = false)]
        public bool IsYReversed { get; set; }

        [SaveInfoMember("IsZReversed", DefaultValue = false)]
        public bool IsZReversed { get; set; }

        [SaveInfoMember("IsZVisible", DefaultValue = false)]
        public bool IsZVisible { get; set; }

        /// <summary>
        /// The initializer matches the declared DefaultValue of 1.0, so a newly constructed
        /// instance already holds the default unit.
        /// </summary>
        [SaveInfoMember("XUnit", DefaultValue = 1.0)]
        public double XUnit { get; set; } = 1;

        [SaveInfoMember("YUnit", DefaultValue = 1.0)]
        public double YUnit { get; set; } = 1;

        [SaveInfoMember("ZUnit", DefaultValue = 1.0)]
        public double ZUnit { get; set; } = 1;

        [SaveInfoMember("ShowGridLines", DefaultValue = false)]
        public bool ShowGridLines { get; set; }

        /// <summary>
        /// Gap likewise starts at 50 to agree with its declared DefaultValue.
        /// </summary>
        [SaveInfoMember("Gap", DefaultValue = 50.0)]
        public double Gap { get; set; } = 50;
    }
}
