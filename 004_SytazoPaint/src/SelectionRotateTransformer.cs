/*
 * Computes a snapped rotation angle while a selection is rotated. OnStarted picks the snap
 * targets: a single IRotateSensitive element supplies its own angles and prepares the aligner;
 * otherwise the quarter turns plus the start angle are used. OnDelta normalizes the total angle,
 * snaps it to the nearest target within a radius-dependent threshold unless Alt is held, and sets
 * DesiredRotation. The static _sensitive flag and angle list are shared with FindNearestAngle and
 * reset in OnCompleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static System.Math;

namespace Sytazo.Paint
{
    internal class SelectionRotateTransformer : SelectionPartitionTransformer
    {
        private List<double> _aligningAngles;
        private double _originAngle;

        protected override void OnStarted()
        {
            _originAngle = Owner.Rotation;
            if (TransformingElements.Length == 1 && TransformingElements.First() is IRotateSensitive)
            {
                _sensitive = true;
                _sensitiveAngles = ((IRotateSensitive)TransformingElements.First()).GetSensitiveAngles();

                Aligner.Prepair(Slide, Slide.Elements.Except(TransformingElements), TransformingElements);
            }
            else
            {
                _aligningAngles = AlignAngles.ToList();
                // Adding the start angle lets the selection snap back to where it began.
                if (!_aligningAngles.Contains(_originAngle))
                    _aligningAngles.Add(_originAngle);
            }
        }

        protected override void OnDelta(double userRotated, object[] args)
        {
            // args[0], when present, must be a boxed double holding the radius.
            var radius = args.Any() ? (double)args[0] : 0;

            var angle = _originAngle + userRotated;
            // Maps any total into [0, 360) at one decimal: -30.04 becomes 329.96, which rounds to
            // 330.
            angle = Round((angle % 360 + 360) % 360, 1);
            if (_sensitive)
                Aligner.Clear();
            if (!WithAlt)
            {
                // 当半径是 0 （相当于点是圆心）时，以 3 度为阈值
                // 当移动成弧长 >= 10 时，以 3 度为阈值
                // 当移动半径 >= 10 时，正弦 =10 / r，阈值为对应的角度
                var threshold = WithShift ? CtrlAligningStep : (radius <= 0 ? 3 : Asin(Min(1, 10 / radius)) * 180 / PI);
                // The threshold is kept between 3 and 15 degrees. Radius 100 gives asin(0.1),
                // about 5.7; radius 1000 gives 0.57, which is raised to 3; Shift uses 15.
                threshold = Min(CtrlAligningStep, threshold);
                threshold = Max(3, threshold);

                var alignResult = FindNearestAngle(angle, _aligningAngles);
                if (alignResult.Item2 < threshold)
                {
                    angle = alignResult.Item1;

                    if (_sensitive)
                        Aligner.DrawAlignResult(((IRotateSensitive)TransformingElements.First()).GetAlignResult(angle));
                }
            }
            DesiredRotation = angle;
        }

        protected override void OnCompleted()
        {
            _originAngle = 0;
            if (_sensitive)
            {
                Aligner?.Clear();
                _sensitive = false;
            }
            else
                _aligningAngles = null;
        }

        /* ---------------------------------------------- 【Public】对齐辅助方法 组 */

        public static Tuple<double, double> FindNearestAngle(double angle, IList<double> aligningAngles = null)
        {
            // A null list falls back to the quarter turns, and Shift adds every 15-degree step
            // from 0 to 345. While _sensitive is set, the element's angles replace all of these.
            // Ties keep the earlier angle.
            aligningAngles = aligningAngles ?? AlignAngles.ToList();
            IList<double> angles = WithShift
                ? aligningAngles.Union(CtrlAligningAngles.Value).Distinct().ToList()
                : aligningAngles;

            // 对齐角度
            angles = _sensitive ? _sensitiveAngles : angles;

            var nearestAngle = angles[0];
            // 旋转角度差
            var difference = Abs(angles[0] - angle);
            // Differences wrap around the circle: angle 355 against 0 gives 355, which folds to 5.
            difference = DistanceToZeroDegree(difference);
            for (var i = 1; i < angles.Count; i++)
            {
                var angleDegree = angles[i];
                var originDistance = Abs(angleDegree - angle);
                originDistance = DistanceToZeroDegree(originDistance);

                if (originDistance < difference)
                {
                    difference = originDistance;
                    nearestAngle = angleDegree;
                }
            }

            return new Tuple<double, double>(nearestAngle, difference);
        }

        // angle degree is (0-360)
        public static bool IsRotationBigEnough(double rotation, double thredhold)
            => Abs(rotation) % 360 > thredhold && Abs(rotation) % 360 < 360 - thredhold;

        /* ---------------------------------------------- 静态成员与常数 */

        private const double CtrlAligningStep = 15.0;

        /// <summary>
        /// Static, so it is shared by every instance and read by the static FindNearestAngle; it
        /// stays set from a sensitive start until OnCompleted.
        /// </summary>
        private static bool _sensitive;

        private static double DistanceToZeroDegree(double originDegree)
            => originDegree > 180 ? 360 - originDegree : originDegree;

        private static readonly double[] AlignAngles = { 0, 90, 180, 270 };
        private static List<double> _sensitiveAngles = new List<double>();
        private static readonly Lazy<double[]> CtrlAligningAngles = new Lazy<double[]>(() => Enumerable.Range(0, 24).Select(x => x * CtrlAligningStep).ToArray());
    }
}
