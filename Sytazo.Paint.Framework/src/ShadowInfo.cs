/*
 * Holds the settings of one shadow. It is either a perspective shadow shaped by a matrix transform
 * and a vertical offset, or a drop shadow placed by an angle and a distance; IsDropShadow chooses
 * between them. Brush, opacity and blur apply to both kinds. GetSaveInfo and
 * GetShadowInfoFromSaveInfo convert to and from two storage types, one per kind, and each carries
 * only the fields of its own kind.
 */
using System;
using System.Windows.Media;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 阴影信息
    /// </summary>
    public class ShadowInfo
    {
        /// <summary>
        /// 透视变换
        /// </summary>
        private MatrixTransform shadowTransform;
        /// <summary>
        /// 阴影变换
        /// </summary>
        public MatrixTransform ShadowTransform
        {
            get { return shadowTransform; }
            set
            {
                shadowTransform = value;
            }
        }

        /// <summary>
        /// 获取X方向的角度，这是一个倾斜角度
        /// 取系数是-M21。
        /// 系数值大于正数表示右倾斜，小于0表示左倾斜。
        /// 如果角度是正数，也许你想表达的是右倾斜。这是很自然的，如果这个角度是径度，那么你必须使用弧度计算系数。
        /// 例如，要逆时针旋转30度，你应该计算sin30度，而不是sin-30度，sin30度是正数，此时M21=-sin30度
        /// </summary>
        /// <returns></returns>
        public double XScale
        {
            get
            {
                // Without a transform there is no shear, so this reads 0.
                if (ShadowTransform == null)
                {
                    return 0;
                }
                else
                {
                    // M21 adds y into x, so it shears. The right-up preset with M21 = -0.3 reads
                    // 0.3 here.
                    return -ShadowTransform.Matrix.M21;
                }
            }
        }
        /// <summary>
        /// 获取阴影是向上抛还是向下抛的。
        /// 本属性获取M22系数，如果值大于0，向上抛出
        /// </summary>
        public bool IsUp { get { if (ShadowTransform == null) return false; return ShadowTransform.Matrix.M22 > 0; } }

        #region 透视阴影属性...

        /// <summary>
        /// Y方向的偏移值
        /// </summary>
        private double offsetY;
        public double OffsetY { get { return offsetY; } set { offsetY = value; } }

        #endregion

        #region 4枚投影 220aa5ca-7942-4926-955f-0308893c3fc2

        /// <summary>
        /// 投影--不具有投影性的阴影
        /// 是否是有方向性的阴影，即是否是投影
        /// </summary>
        private bool isDropShadow;
        public bool IsDropShadow { get { return isDropShadow; } set { isDropShadow = value; } }

        /// <summary>
        /// 角度
        /// </summary>
        private double angle;
        /// <summary>
        /// 投影角度 单位是°
        /// </summary>
        public double Angle { get { return angle; } set { angle = value; } }

        /// <summary>
        /// Turns Angle from degrees into a direction measured clockwise from straight up on screen,
        /// with y pointing down, scaled by ArroundOffset. With an offset of 4, 135° gives about
        /// (2.83, 2.83), 180° gives (0, 4) and 360° gives (0, -4).
        /// </summary>
        public double ArroundOffsetX { get { return ArroundOffset * Math.Sin(Angle * Math.PI / 180); } }
        public double ArroundOffsetY { get { return -ArroundOffset * Math.Cos(Angle * Math.PI / 180); } }
        #endregion

        #region Opacity...

        /// <summary>
        /// 阴影透明度
        /// </summary>
        private double opacity;
        public double Opacity { get { return opacity; } set { opacity = value; } }

        #endregion

        #region BlurRadius...
        /// <summary>
        /// 阴影模糊半径
        /// </summary>
        private double blurRadius;
        public double BlurRadius { get { return blurRadius; } set { blurRadius = value; } }

        #endregion

        #region ShadowBrush...
        /// <summary>
        /// 阴影画刷
        /// </summary>
        private Brush shadowBrush;
        public Brush ShadowBrush { get { return shadowBrush; } set { shadowBrush = value; } }

        #endregion

        #region ArroundOffset...

        /// <summary>
        /// 描边投影阴影偏移量
        /// </summary>
        private double arroundOffset;
        public double ArroundOffset { get { return arroundOffset; } set { arroundOffset = value; } }

        #endregion

        #region ShadowType...

        private ShadowType shadowType;
        /// <summary>
        /// 阴影类型
        /// </summary>
        public ShadowType ShadowType { get { return shadowType; } set { shadowType = value; } }

        #endregion

        #region constructors...

        /// <summary>
        /// 初始一下阴影信息
        /// </summary>
        public ShadowInfo()
        {
            // These defaults apply to every new instance, so presets and loaded shadows override
            // only what they set. The transform stays null, and IsDropShadow starts false, making
            // a new shadow a perspective one.
            ShadowBrush = Brushes.Black;
            this.Opacity = 0.45;
            this.BlurRadius = 8;

            this.ArroundOffset = 4;
        }

        #endregion

        #region serialization

        public ShadowSaveInfo GetSaveInfo()
        {
            // A drop shadow saves angle and distance but no matrix or OffsetY, and a perspective
            // one saves the reverse. ShadowType is in neither, so it is not restored on load.
            if (IsDropShadow)
            {
                return new DropShadowSaveInfo()
                {
                    ShadowBrush = (Sytazo.Storage.Standard.Brush)this.ShadowBrush,
                    Opacity = this.Opacity,
                    BlurRadius = this.BlurRadius,
                    Angle = this.Angle,
                    Offset = this.ArroundOffset
                };
            }
            else
            {
                // A null transform is saved as a null matrix.
                return new PerspectiveShadowSaveInfo()
                {
                    ShadowBrush = (Sytazo.Storage.Standard.Brush)this.ShadowBrush,
                    Opacity = this.Opacity,
                    BlurRadius = this.BlurRadius,
                    OffsetY = this.OffsetY,
                    ShadowMatrix = this.ShadowTransform == null ? null : (Sytazo.Storage.Standard.Matrix)this.ShadowTransform.Matrix
                };
            }
        }

        public static ShadowInfo GetShadowInfoFromSaveInfo(ShadowSaveInfo saveInfo)
        {
            if (saveInfo is DropShadowSaveInfo)
            {
                var info = (DropShadowSaveInfo)saveInfo;
                var shadowInfo = new ShadowInfo()
                {
                    ShadowBrush = (Brush)saveInfo.ShadowBrush,
                    Opacity = saveInfo.Opacity,
                    BlurRadius = saveInfo.BlurRadius,
                    ArroundOffset = info.Offset,
                    Angle = info.Angle,
                    IsDropShadow = true
                };
                return shadowInfo;
            }
            else if (saveInfo is PerspectiveShadowSaveInfo)
            {
                var info = (PerspectiveShadowSaveInfo)saveInfo;
                var shadowInfo = new ShadowInfo()
                {
                    ShadowBrush = (Brush)saveInfo.ShadowBrush,
                    Opacity = saveInfo.Opacity,
                    BlurRadius = saveInfo.BlurRadius,
                    OffsetY = info.OffsetY,
                    ShadowTransform = new MatrixTransform((Matrix)info.ShadowMatrix),
                    IsDropShadow = false
                };
                return shadowInfo;
            }
            // Any other kind of save info, and null, yields null.
            return null;
        }

        #endregion
    }
}
