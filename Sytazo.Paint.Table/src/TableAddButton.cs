/*
 * A button placed by absolute top-left Margin around an origin point. SetLayout records the
 * orientation and origin, then either centres the button with a 90° rotation for horizontal use or
 * centres it unrotated, each time offset by one side of Padding.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Sytazo.Paint.Table
{
    internal class TableAddButton : Button
    {
        public void SetLayout(Point origion, bool isHorizontal)
        {
            IsHorizontal = isHorizontal;
            Origin = origion;

            // Horizontal case: centred on the origin, pushed down by Padding.Top, and rotated 90°.
            // The early return keeps the vertical branch from overwriting this layout.
            if (isHorizontal)
            {
                Margin = new Thickness(
                    origion.X - Width / 2,
                    origion.Y - Height / 2 + Padding.Top, 0, 0);
                RenderTransform = new RotateTransform(90);
                return;
            }

            // Vertical case: pushed right by Padding.Left instead. The transform is cleared so
            // that a button that was laid out horizontally before no longer stays rotated.
            Margin = new Thickness(
                origion.X + Padding.Left - Width / 2,
                origion.Y - Height / 2,
                0, 0
            );
            RenderTransform = null;
        }

        // 水平与垂直按钮互相隔离
        private bool isHorizontal;

        public bool IsHorizontal
        {
            get => isHorizontal;
            set => isHorizontal = value;
        }

        private Point origin;

        public Point Origin
        {
            get => origin;
            set => origin = value;
        }

        /// <summary>
        /// Null layout clip, so the rotated button is not cut off at its layout slot.
        /// </summary>
        protected override Geometry GetLayoutClip(Size layoutSlotSize)
        {
            return null!;
        }
    }
}
