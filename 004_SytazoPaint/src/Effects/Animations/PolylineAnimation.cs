/*
 * Animates along a polyline. Points is the editable source, and UpdatePath rebuilds the inherited
 * Path geometry from it both before the storyboard is built and before save data is gathered.
 * Loading goes the other way: the base restores Path, and Points is refilled from its geometry.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Linq;
using System.Windows.Media.Animation;

namespace Sytazo.Paint.Effects.Animations
{
    public class PolylineAnimation : PathAnimation
    {
        #region Constructors

        internal PolylineAnimation()
        {
            Points = new PointCollection();
        }

        public PolylineAnimation(UIElement owner) : base(owner)
        {
            Points = new PointCollection();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Точки.
        /// </summary>
        public PointCollection Points { get; private set; }

        #endregion

        #region Methods

        protected override void InitializeStoryboard()
        {
            UpdatePath();

            base.InitializeStoryboard();
        }

        #endregion
        #region Protected Methods

        protected override AnimationSaveInfo GetSaveInfoData()
        {
            // Rebuilding here means saved data reflects the current Points, even if they changed
            // after the storyboard was built.
            UpdatePath();

            return base.GetSaveInfoData();
        }

        protected override void SetSaveInfoData(AnimationSaveInfo saveInfo)
        {
            base.SetSaveInfoData(saveInfo);

            // By this point the base call has restored Path from the saved data. The points are
            // read back out of that geometry.
            var points = GeometryHelper.GetPoints(Path);

            // Clearing first makes loading replace the existing points rather than append to them.
            Points.Clear();
            points.ForEach(p => Points.Add(p));
        }

        #endregion

        #region Private Methods

        private void UpdatePath()
        {
            // Clearing first stops repeated calls from stacking figures. When Points is empty,
            // Path is left with no figures.
            Path.Figures.Clear();

            if (!Points.Any())
                return;

            var figure = new PathFigure {StartPoint = Points.First()};
            // The segment uses the Points collection itself, so the first point appears both as
            // StartPoint and as the first segment point.
            figure.Segments.Add(new PolyLineSegment {Points = Points});
            Path.Figures.Add(figure);
        }

        #endregion
    }
}
