/*
 * Pairs an integer token with the PropertyManager passed alongside it, so a run's properties can
 * be referred to by number. As a readonly struct, both values are fixed at construction and every
 * copy carries the same pair.
 */
namespace Sytazo.Windows.TextEditorPlus.Document
{
    /// <summary>
    ///     Run属性Token
    /// </summary>
    public readonly struct RunPropertyToken
    {
        #region Private Fields

        private readonly int        runPropertyToken;
        private readonly PropertyManager propertyManager;

        #endregion

        #region Constructors

        /// <summary>
        ///     Run属性Token结构块
        /// </summary>
        /// <param name="token">Token值</param>
        /// <param name="propertyManager">属性管理器</param>
        public RunPropertyToken(int token, PropertyManager propertyManager)
        {
            // The token is stored as given; no check against the manager is made here.
            this.runPropertyToken = token;
            this.propertyManager  = propertyManager;
        }

        public int Token
        {
            get
            {
                return runPropertyToken;
            }
        }
        #endregion

        public PropertyManager PropertyManager
        {
            get
            {
                return propertyManager;
            }
        }
    }
}
