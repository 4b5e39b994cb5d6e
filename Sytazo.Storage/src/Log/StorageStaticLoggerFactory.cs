/*
 * Holds one process-wide logger that the library's internal code reads through Logger. It stays
 * null until SetStorageStaticLogger is called, so readers must allow for null.
 */
namespace Sytazo.Storage.Log
{
    /// <summary>
    /// 静态日志工厂
    /// </summary>
    public class StorageStaticLoggerFactory
    {
        #region Internal Properties

        internal static IStorageStaticLogger Logger { get; set; }

        #endregion Internal Properties

        #region Public Methods

        public static void SetStorageStaticLogger(IStorageStaticLogger logger)
        {
            Logger = logger;
        }

        #endregion Public Methods
    }
}
