/*
 * Runs database work against SQLite through a LinqToDB connection of type TDB, created for each
 * call and disposed when the call ends, so calls share no connection. The connection string is
 * either fixed at construction or fetched from a delegate. Both Execute overloads log failures to
 * the console and swallow them. ExecuteTransaction rolls back and returns false when the work
 * throws.
 */
using System;
using LinqToDB.Data;

namespace Sytazo.WebService.Account
{
    public class DBCache<TDB> where TDB : DataConnection, new()
    {
        private readonly Func<string> _getConnectionStringFunc;
        private readonly string _connectionString;

        /// <summary>
        /// A null or empty fixed string falls back to the delegate, which is invoked again for
        /// every connection.
        /// </summary>
        private string ConnectionString => string.IsNullOrEmpty(_connectionString) ? _getConnectionStringFunc.Invoke() : _connectionString;

        public DBCache(string connectionString)
        {
            _connectionString = connectionString;
        }

        public DBCache(Func<string> getConnectionStringFunc)
        {
            _getConnectionStringFunc = getConnectionStringFunc;
        }

        public void Execute(Action<TDB> execute)
        {
            TDB db = null;
            try
            {
                // Activator picks the TDB constructor that takes a data provider and a connection
                // string, so TDB must declare one, as UserDB does.
                db = (TDB) Activator.CreateInstance(typeof(TDB),
                    LinqToDB.DataProvider.SQLite.SQLiteTools.GetDataProvider(LinqToDB.DataProvider.SQLite.SQLiteProvider.System), ConnectionString);
                execute(db);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            finally
            {
                db?.Dispose();
            }
        }

        /// <summary>
        /// Only exceptions thrown by the work become a rollback and false. Failures in opening the
        /// connection, starting the transaction or committing reach the caller.
        /// </summary>
        public bool ExecuteTransaction(Action<TDB> execute)
        {
            TDB db = default;
            try
            {
                db = (TDB) Activator.CreateInstance(typeof(TDB),
                    LinqToDB.DataProvider.SQLite.SQLiteTools.GetDataProvider(LinqToDB.DataProvider.SQLite.SQLiteProvider.System), ConnectionString);
                using (var transaction = db.BeginTransaction())
                {
                    try
                    {
                        execute(db);
                    }
                    catch (Exception)
                    {
                        transaction.Rollback();
                        return false;
                    }

                    transaction.Commit();
                    return true;
                }
            }
            finally
            {
                db?.Dispose();
            }
        }

        public TReturn Execute<TReturn>(Func<TDB, TReturn> execute)
        {
            TDB db = default;
            try
            {
                db = (TDB) Activator.CreateInstance(typeof(TDB),
                    LinqToDB.DataProvider.SQLite.SQLiteTools.GetDataProvider(LinqToDB.DataProvider.SQLite.SQLiteProvider.System), ConnectionString);
                return execute(db);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                // On any failure callers get null, zero or false, which looks the same as a
                // genuine default result.
                return default;
            }
            finally
            {
                db?.Dispose();
            }
        }
    }
}
