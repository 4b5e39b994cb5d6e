/*
 * Mutable set of seamless-writing thresholds with fixed defaults. Nothing here validates a value
 * or raises a change notification, so readers get whatever was last assigned, including zero or
 * negative numbers.
 */
namespace Sytazo.Paint.Inks.ArtWritingModes
{
    public class SeamlessWritingSettings
    {
        public int MaxLastTwoInkTimestamp
        {
            get => this.m_maxLastTwoInkTimestamp;
            set => this.m_maxLastTwoInkTimestamp = value;
        }

        /// <summary>
        /// Stored as an int; the trailing comment gives the unit of the default.
        /// </summary>
        private int m_maxLastTwoInkTimestamp = 1000; // 默认1000ms = 1.0s
        public double MaxDeltaX
        {
            get => this.m_maxDeltaX;
            set => this.m_maxDeltaX = value;
        }

        private double m_maxDeltaX = 50; // 50 px

        public double MaxSeamlessLength
        {
            get => this.m_maxSeamlessLength;
            set => this.m_maxSeamlessLength = value;
        }

        private double m_maxSeamlessLength = 100; // 100 px

        /// <summary>
        /// Null by default, and any double or null may be assigned.
        /// </summary>
        public double? 要求的斜率
        {
            get => this.m_requestedSlope;
            set => this.m_requestedSlope = value;
        }

        private double? m_requestedSlope = null;

        public int AddedPointCount
        {
            get => this.m_addedPointCount;
            set => this.m_addedPointCount = value;
        }

        /// <summary>
        /// Defaults to 9; no lower or upper bound is enforced.
        /// </summary>
        private int m_addedPointCount = 9;

        public double 连笔长度比例
        {
            get => this.m_seamlessLengthRatio;
            set => this.m_seamlessLengthRatio = value;
        }

        private double m_seamlessLengthRatio = 10; // 连笔长度比例

        /// <summary>
        /// Nullable like 要求的斜率, and null by default.
        /// </summary>
        public double? 空距
        {
            get => this.m_gap;
            set => this.m_gap = value;
        }

        private double? m_gap = null;
        /// <summary>
        /// Defaults to 0.3 and is a float, unlike the double-valued lengths and ratios around it.
        /// </summary>
        public float InitPressureFactor
        {
            get => this.m_initPressureFactor;
            set => this.m_initPressureFactor = value;
        }

        private float m_initPressureFactor = 0.3f;

        /// <summary>
        /// Defaults to 0.5, as a double.
        /// </summary>
        public double 连笔前后比例
        {
            get => this.m_l2CtADivBC;
            set => this.m_l2CtADivBC = value;
        }

        private double m_l2CtADivBC = 0.5d; // 连笔后面墨水压力因子比例
    }
}
