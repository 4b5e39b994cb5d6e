/*
 * Holds the settings for automatic list numbering: a start number that defaults to 1 and a
 * numbering type that defaults to ArabicPeriod. Clone copies both values into a new instance.
 * Equals and GetHashCode compare only these two values, so two instances built separately with the
 * same settings count as equal and hash alike.
 */
namespace Sytazo.Windows.TextEditorPlus.Document
{
    /// <summary>
    /// 自动编号属性
    /// </summary>
    public class AutoNumberProperty
    {
        #region Constructors

        /// <summary>
        ///     自动编号属性
        /// </summary>
        public AutoNumberProperty()
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// 自动编号起始数， 默认为1
        /// </summary>
        public int StartAt
        {
            get
            {
                return startAt;
            }
            set
            {
                startAt = value;
            }
        }

        /// <summary>
        /// 自动编号类型
        /// </summary>
        public AutoNumberType AutoNumberType
        {
            get
            {
                return autoNumberType;
            }
            set
            {
                autoNumberType = value;
            }
        }

        #endregion

        #region Public Methods

        public AutoNumberProperty Clone()
        {
            return new()
            {
                AutoNumberType = this.AutoNumberType,
                StartAt        = this.StartAt
            };
        }

        public override bool Equals(object o)
        {
            AutoNumberProperty another = o as AutoNumberProperty;
            // A null argument or an object of another type fails the as-cast and compares unequal.
            if (another == null)
                return false;

            if (!another.AutoNumberType.Equals(AutoNumberType))
                return false;

            if (!another.StartAt.Equals(StartAt))
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // StartAt is multiplied by 397 before the XOR so that it mixes with the type's
                // hash. The unchecked block lets large products wrap around instead of throwing.
                // For example, StartAt 1 gives 397 XOR the type's hash.
                return (StartAt * 397) ^ AutoNumberType.GetHashCode();
            }
        }

        #endregion

        #region Private Fields

        private int            startAt        = 1;
        private AutoNumberType autoNumberType = AutoNumberType.ArabicPeriod;
        #endregion
    }
}
